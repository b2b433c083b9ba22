namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Specifies the type of an element.
    /// </summary>
    public enum DElementType
    {
        /// <summary>
        /// An element that may have content.
        /// </summary>
        Default,
        /// <summary>
        /// An element that has no content.
        /// </summary>
        Empty,
        /// <summary>
        /// An end tag of an element.
        /// </summary>
        End
    }
}
