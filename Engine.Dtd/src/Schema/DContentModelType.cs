namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Specifies the type of the content of an element.
    /// </summary>
    public enum DContentModelType
    {
        /// <summary>
        /// The content is given by model groups.
        /// </summary>
        Default,
        /// <summary>
        /// The content is character data.
        /// </summary>
        CData,
        /// <summary>
        /// The content is replaceable character data.
        /// </summary>
        RCData,
        /// <summary>
        /// The element has no content.
        /// </summary>
        Empty,
        /// <summary>
        /// The content may be any declared element or character data.
        /// </summary>
        Any
    }
}
