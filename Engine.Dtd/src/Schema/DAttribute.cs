using System;
using System.Diagnostics;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents an attribute definition of an attribute list declaration.
    /// </summary>
    [DebuggerDisplay("{Name} {AttributeType} {Presence}")]
    public sealed class DAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the attribute.</param>
        public DAttribute(DName name)
        {
            Guard.ArgumentNotNull(name, "name");

            this.Name = name;
        }

        /// <summary>
        /// Gets the name of the attribute.
        /// </summary>
        public DName Name { get; private set; }

        /// <summary>
        /// Gets the declared value of the attribute.
        /// </summary>
        public DAttributeType AttributeType { get; internal set; }

        /// <summary>
        /// Gets the listed values of an enumerated or a notation attribute.
        /// </summary>
        public String[] Values { get; private set; }

        /// <summary>
        /// Gets the default of the attribute.
        /// </summary>
        public DAttributePresence Presence { get; internal set; }

        /// <summary>
        /// Gets the default value of the attribute.
        /// </summary>
        public String Default { get; internal set; }

        internal void Initialize(String[] values)
        {
            this.Values = values;
        }

        /// <summary>
        /// Parses the keyword of the declared value of an attribute.
        /// </summary>
        /// <param name="type">A keyword such as 'CDATA', 'ID' or 'NMTOKENS'.</param>
        /// <returns>The declared value the keyword stands for.</returns>
        /// <exception cref="DtdException">The keyword is unknown.</exception>
        public static DAttributeType ParseType(String type)
        {
            DAttributeType result;
            if(!Enum.TryParse(type, true, out result) || !Char.IsLetter(type, 0))
                throw new DtdException(String.Format("Unknown attribute type '{0}'.", type));
            return result;
        }

        /// <summary>
        /// Parses the keyword of the default of an attribute, written after '#'.
        /// </summary>
        /// <param name="presence">A keyword 'FIXED', 'REQUIRED', 'IMPLIED', 'CURRENT' or 'CONREF'.</param>
        /// <returns>The default the keyword stands for.</returns>
        /// <exception cref="DtdException">The keyword is unknown.</exception>
        public static DAttributePresence ParsePresence(String presence)
        {
            switch(presence.ToUpperInvariant())
            {
                case "FIXED":
                    return DAttributePresence.Fixed;
                case "REQUIRED":
                    return DAttributePresence.Required;
                case "IMPLIED":
                    return DAttributePresence.Implied;
                case "CURRENT":
                    return DAttributePresence.Current;
                case "CONREF":
                    return DAttributePresence.Conref;
                default:
                    throw new DtdException(String.Format("Unknown attribute default '#{0}'.", presence));
            }
        }
    }
}
