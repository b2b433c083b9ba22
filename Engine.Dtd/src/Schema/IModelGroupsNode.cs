namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents a node of the tree of a content model.
    /// </summary>
    public interface IModelGroupsNode : IModelGroupsElement
    {
        /// <summary>
        /// Gets the declaration of the element; null for a model group or an undeclared element.
        /// </summary>
        DElementDeclaration Declaration { get; }

        /// <summary>
        /// Gets the first item of a model group; null for an element.
        /// </summary>
        IModelGroupsNode FirstItem { get; }

        /// <summary>
        /// Gets the position of the node in its model group.
        /// </summary>
        int OrderIndex { get; }
    }
}
