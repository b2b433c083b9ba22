namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Specifies the order of the items of a model group.
    /// </summary>
    public enum DGroupOrderType
    {
        /// <summary>
        /// Only one of the items occurs ('|').
        /// </summary>
        OnlyOne,
        /// <summary>
        /// All items occur in the written order (',').
        /// </summary>
        Sequence,
        /// <summary>
        /// All items occur in any order ('&amp;').
        /// </summary>
        AnyOrder
    }
}
