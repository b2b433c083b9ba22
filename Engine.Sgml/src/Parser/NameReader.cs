using System.Text;
using System.Xml;

namespace Engine.Sgml.Parser
{
    /// <summary>
    /// Reads names from the current character on; the character after the name becomes current.
    /// Each method returns null, reading nothing, when no name starts at the current character.
    /// </summary>
    internal sealed class NameReader
    {
        StringBuilder builder = new StringBuilder();

        /// <summary>
        /// Reads a name without a prefix, such as a keyword.
        /// </summary>
        public string ScanNameToken(SgmlStreamReader reader)
        {
            return XmlConvert.IsStartNCNameChar(reader.CurrentChar) ? Read(reader, false) : null;
        }

        /// <summary>
        /// Reads a name that may carry prefixes, such as "xml:lang".
        /// </summary>
        public string ScanPrefixNameToken(SgmlStreamReader reader)
        {
            return XmlConvert.IsStartNCNameChar(reader.CurrentChar) ? Read(reader, true) : null;
        }

        /// <summary>
        /// Reads a name token, which may also start with a digit, '-' or '.'.
        /// </summary>
        public string ReadNameToken(SgmlStreamReader reader)
        {
            return XmlConvert.IsNCNameChar(reader.CurrentChar) ? Read(reader, true) : null;
        }

        string Read(SgmlStreamReader reader, bool prefix)
        {
            builder.Clear();
            while (XmlConvert.IsNCNameChar(reader.CurrentChar) || (prefix && reader.CurrentChar == ':'))
            {
                builder.Append(reader.CurrentChar);
                reader.ReadChar();
            }
            return builder.ToString();
        }
    }
}
