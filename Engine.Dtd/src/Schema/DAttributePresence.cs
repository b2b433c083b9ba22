namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Specifies the default of an attribute.
    /// </summary>
    public enum DAttributePresence
    {
        /// <summary>
        /// A default value is given.
        /// </summary>
        None,
        /// <summary>
        /// The attribute always has the given value (#FIXED).
        /// </summary>
        Fixed,
        /// <summary>
        /// The attribute must be specified (#REQUIRED).
        /// </summary>
        Required,
        /// <summary>
        /// The attribute may be omitted (#IMPLIED).
        /// </summary>
        Implied,
        /// <summary>
        /// The last specified value is used (#CURRENT).
        /// </summary>
        Current,
        /// <summary>
        /// The attribute is a content reference (#CONREF).
        /// </summary>
        Conref
    }
}
