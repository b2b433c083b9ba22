using System.Text;
using System.Xml;
using Engine.Dtd.Schema;

namespace Engine.Sgml.Parser
{
    /// <summary>
    /// Reads character data up to the next markup, expanding references. A run of only whitespace
    /// becomes a WhiteSpace node, anything else a Text node.
    /// </summary>
    internal sealed class TextNodeReader : IElementReader
    {
        StringBuilder builder;

        public TextNodeReader(StringBuilder builder)
        {
            Guard.ArgumentNotNull(builder, "builder");
            this.builder = builder;
        }

        public SElement Read(SgmlStreamReader reader, SElement parent, Context context)
        {
            SElement node = context.PushNode(parent);
            node.Name = SName.Empty;
            node.DName = DName.PCData;

            builder.Clear();
            bool whitespace = true;
            // A '<' that starts no markup is text.
            while (!reader.EndOfStream && !(reader.CurrentChar == Characters.StartTagMarkup && StartsMarkup(reader.PeekChar())))
            {
                if (reader.CurrentChar == Characters.Ampersand)
                {
                    whitespace = false;
                    context.EntityResolver.Resolve(reader, builder);
                }
                else
                {
                    whitespace &= XmlConvert.IsWhitespaceChar(reader.CurrentChar);
                    builder.Append(reader.CurrentChar);
                    reader.ReadChar();
                }
            }

            node.NodeType = whitespace ? SgmlNodeType.WhiteSpace : SgmlNodeType.Text;
            node.Value = builder.ToString();
            builder.Clear();
            return node;
        }

        /// <summary>
        /// Tells whether a '&lt;' followed by the given character opens a tag, a declaration or a
        /// processing instruction.
        /// </summary>
        internal static bool StartsMarkup(char next)
        {
            return next == Characters.ClosingTagMarkup || next == Characters.ExclamationPoint
                || next == Characters.ProcessingInstructionMark || XmlConvert.IsStartNCNameChar(next);
        }
    }
}
