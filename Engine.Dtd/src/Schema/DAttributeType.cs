namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Specifies the declared value of an attribute.
    /// </summary>
    public enum DAttributeType
    {
        CData,
        Entity,
        Entities,
        Id,
        IdRef,
        IdRefs,
        Name,
        Names,
        NmToken,
        NmTokens,
        Number,
        Numbers,
        NuToken,
        NuTokens,
        /// <summary>
        /// One of the listed values.
        /// </summary>
        Enumeration,
        /// <summary>
        /// One of the listed notations.
        /// </summary>
        Notation
    }
}
