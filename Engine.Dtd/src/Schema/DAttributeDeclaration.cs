using System;
using System.Collections.Generic;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents an attribute list declaration of a DTD.
    /// </summary>
    public sealed class DAttributeDeclaration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DAttributeDeclaration"/> class.
        /// </summary>
        /// <param name="names">The names of the elements the attributes belong to.</param>
        /// <param name="attributes">The attribute definitions.</param>
        public DAttributeDeclaration(ICollection<DName> names, IEnumerable<DAttribute> attributes)
        {
            Guard.ArgumentNotNull(names, "names");
            Guard.ArgumentNotNull(attributes, "attributes");

            this.Names = names;
            this.Attributes = attributes;
        }

        /// <summary>
        /// Gets the names of the elements the attributes belong to.
        /// </summary>
        public ICollection<DName> Names { get; private set; }

        /// <summary>
        /// Gets the attribute definitions.
        /// </summary>
        public IEnumerable<DAttribute> Attributes { get; private set; }
    }
}
