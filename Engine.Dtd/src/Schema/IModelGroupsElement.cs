namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents an item of a content model: an element or a model group.
    /// </summary>
    public interface IModelGroupsElement
    {
        /// <summary>
        /// Gets the name of the element; null for a model group.
        /// </summary>
        DName Name { get; }

        /// <summary>
        /// Gets the occurrence of the item.
        /// </summary>
        DElementOccurrence Occurrence { get; }

        /// <summary>
        /// Gets the model group that contains the item.
        /// </summary>
        DModelGroups Parent { get; }
    }
}
