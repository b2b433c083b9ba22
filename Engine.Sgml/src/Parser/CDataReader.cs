using System;
using System.Text;
using Engine.Dtd.Schema;

namespace Engine.Sgml.Parser
{
    /// <summary>
    /// Reads the unparsed content of an element declared CDATA, such as SCRIPT or STYLE, up to the
    /// end tag of that element, which is left for the element reader.
    /// </summary>
    internal sealed class CDataReader : IElementReader
    {
        const string CDataSectionStart = "<![CDATA[";
        const string CDataSectionEnd = "]]>";
        StringBuilder builder;

        public CDataReader(StringBuilder builder)
        {
            Guard.ArgumentNotNull(builder, "builder");
            this.builder = builder;
        }

        public SElement Read(SgmlStreamReader reader, SElement parent, Context context)
        {
            SElement node = context.PushNode(parent);
            node.Name = SName.Empty;
            node.DName = DName.CData;
            node.NodeType = SgmlNodeType.CData;

            builder.Clear();
            while (!reader.EndOfStream)
            {
                if (reader.CurrentChar == Characters.StartTagMarkup && reader.PeekChar() == Characters.ClosingTagMarkup)
                {
                    int lineNumber = reader.LineNumber;
                    int linePosition = reader.LinePosition;
                    reader.ReadChar();
                    reader.ReadChar();
                    string name = context.NameReader.ScanPrefixNameToken(reader);
                    if (string.Equals(name, parent.Name, SObject.NameComparisonType))
                    {
                        // Give the end tag back to be read as one.
                        reader.Restore("</" + name, lineNumber, linePosition);
                        break;
                    }
                    builder.Append("</").Append(name);
                }
                else
                {
                    builder.Append(reader.CurrentChar);
                    reader.ReadChar();
                }
            }

            string value = builder.ToString();
            builder.Clear();
            // A CDATA section wrapped only in whitespace and script comment marks, as in
            // "//<![CDATA[ ... //]]>", becomes the one CDATA section node.
            string section = value.Trim();
            if (section.StartsWith("//", StringComparison.Ordinal))
                section = section.Substring(2);
            if (section.EndsWith("//", StringComparison.Ordinal))
                section = section.Substring(0, section.Length - 2);
            if (section.StartsWith(CDataSectionStart, StringComparison.Ordinal) && section.EndsWith(CDataSectionEnd, StringComparison.Ordinal)
                && section.Length >= CDataSectionStart.Length + CDataSectionEnd.Length)
            {
                node.Name = (string)DName.CData;
                node.NodeType = SgmlNodeType.CDataSection;
                value = section.Substring(CDataSectionStart.Length, section.Length - CDataSectionStart.Length - CDataSectionEnd.Length);
            }
            node.Value = value;
            return node;
        }
    }
}
