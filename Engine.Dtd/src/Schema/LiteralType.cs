namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Specifies how the literal of an entity is interpreted.
    /// </summary>
    public enum LiteralType
    {
        /// <summary>
        /// System data: the literal is used as it is written.
        /// </summary>
        SData,
        /// <summary>
        /// Character data: the literal is not parsed as markup.
        /// </summary>
        CData,
        /// <summary>
        /// A processing instruction.
        /// </summary>
        PI
    }
}
