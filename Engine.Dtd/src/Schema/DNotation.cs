using System;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents a notation declaration of a DTD.
    /// </summary>
    public sealed class DNotation
    {
        /// <summary>
        /// Gets the name of the notation.
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Gets the public identifier of the notation.
        /// </summary>
        public String Public { get; internal set; }

        /// <summary>
        /// Gets the system identifier of the notation.
        /// </summary>
        public String System { get; internal set; }
    }
}
