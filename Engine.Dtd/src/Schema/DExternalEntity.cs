using System;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents an entity whose text is given by a public or a system identifier.
    /// </summary>
    public class DExternalEntity : DEntity
    {
        /// <summary>
        /// Gets the public identifier of the entity.
        /// </summary>
        public String Public { get; internal set; }

        /// <summary>
        /// Gets the system identifier of the entity.
        /// </summary>
        public String System { get; internal set; }

        /// <summary>
        /// Gets the notation of the data of the entity; null for an entity of SGML text.
        /// </summary>
        public String Notation { get; internal set; }
    }
}
