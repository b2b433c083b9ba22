using System;
using System.Diagnostics;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents a name declared in a DTD. One instance is shared per name inside
    /// a <see cref="DNameCollection"/>, so names are compared by reference.
    /// </summary>
    [DebuggerDisplay("{name}")]
    public sealed class DName
    {
        /// <summary>
        /// The name of the parsed character data content.
        /// </summary>
        public static readonly DName PCData = new DName("#PCDATA");

        /// <summary>
        /// The name of the character data content.
        /// </summary>
        public static readonly DName CData = new DName("CDATA");

        private String name;

        /// <summary>
        /// Initializes a new instance of the <see cref="DName"/> class.
        /// </summary>
        /// <param name="name">The string of the name.</param>
        internal DName(String name)
        {
            this.name = name;
        }

        /// <summary>
        /// Returns the string of the name.
        /// </summary>
        /// <returns>The string of the name.</returns>
        public override String ToString()
        {
            return this.name;
        }

        /// <summary>
        /// Converts the specified name to its string.
        /// </summary>
        /// <param name="name">A name to convert.</param>
        /// <returns>The string of the name or null if the name is null.</returns>
        public static explicit operator String(DName name)
        {
            return name == null ? null : name.name;
        }
    }
}
