namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Specifies the declaration the <see cref="DtdReader"/> stopped at.
    /// </summary>
    enum DtdReaderState
    {
        ReadStartEntity,
        ReadComment,
        ReadIgnoreSection,
        ReadParameterEntity,
        ReadGeneralEntity,
        ReadElement,
        ReadAttributeDeclaration,
        ReadNotation
    }
}
