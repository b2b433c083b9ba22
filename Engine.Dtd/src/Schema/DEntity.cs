using System;
using System.Diagnostics;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents an entity declaration of a DTD.
    /// </summary>
    [DebuggerDisplay("{Name} {Literal}")]
    public class DEntity
    {
        /// <summary>
        /// Gets the name of the entity.
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Gets the replacement text of the entity.
        /// </summary>
        public String Literal { get; internal set; }

        /// <summary>
        /// Gets the type of the replacement text.
        /// </summary>
        public LiteralType LiteralType { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the text of the entity is kept outside the DTD.
        /// </summary>
        public Boolean External { get; internal set; }

        /// <summary>
        /// Parses the keyword of the type of an entity text.
        /// </summary>
        /// <param name="token">A keyword 'CDATA', 'SDATA' or 'PI'.</param>
        /// <param name="literalType">The type the keyword stands for.</param>
        /// <returns>true if the token is such a keyword; otherwise, false.</returns>
        public static Boolean TryParseLiteralType(String token, out LiteralType literalType)
        {
            switch(token)
            {
                case "CDATA":
                    literalType = LiteralType.CData;
                    return true;
                case "SDATA":
                    literalType = LiteralType.SData;
                    return true;
                case "PI":
                    literalType = LiteralType.PI;
                    return true;
                default:
                    literalType = LiteralType.SData;
                    return false;
            }
        }
    }
}
