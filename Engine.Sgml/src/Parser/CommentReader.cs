using System.Diagnostics;
using System.Text;
using System.Xml;

namespace Engine.Sgml.Parser
{
    /// <summary>
    /// Reads a comment declaration, entered after "&lt;!". The value is the text between "&lt;!--"
    /// and the closing "--" (whitespace may stand before '&gt;') with every inner "--" pair removed.
    /// </summary>
    internal sealed class CommentReader : IElementReader
    {
        StringBuilder builder;

        public CommentReader(StringBuilder builder)
        {
            Guard.ArgumentNotNull(builder, "builder");
            this.builder = builder;
        }

        public SElement Read(SgmlStreamReader reader, SElement parent, Context context)
        {
            SElement node = context.PushNode(parent);
            node.Name = SName.Empty;
            node.NodeType = SgmlNodeType.Comment;

            if (reader.CurrentChar == Characters.CommentMarkup && reader.PeekChar() == Characters.CommentMarkup)
            {
                reader.ReadChar();
                reader.ReadChar();
                node.Value = ReadComment(reader, node, context);
            }
            else
            {
                // "<!>" is an empty comment; any other "<!" text runs to the next '>'.
                node.Value = reader.CurrentChar == Characters.EndTagMarkup || reader.EndOfStream ? string.Empty : reader.CurrentChar + reader.ReadToEnd(Characters.EndTagMarkup);
                if (reader.CurrentChar == Characters.EndTagMarkup)
                    reader.ReadChar();
            }
            builder.Clear();
            return node;
        }

        /// <summary>
        /// A comment that is never closed ends at its first '&gt;'; the text after it is given back
        /// to the reader.
        /// </summary>
        string ReadComment(SgmlStreamReader reader, SElement node, Context context)
        {
            builder.Clear();
            int firstEnd = -1, lineNumber = 0, linePosition = 0;
            while (!reader.EndOfStream)
            {
                if (reader.CurrentChar == Characters.EndTagMarkup)
                {
                    // Whitespace may stand between the closing "--" and '>'.
                    int end = builder.Length;
                    while (end > 0 && XmlConvert.IsWhitespaceChar(builder[end - 1]))
                        end--;
                    if (end > 1 && builder[end - 1] == Characters.CommentMarkup && builder[end - 2] == Characters.CommentMarkup)
                    {
                        reader.ReadChar();
                        // Every dash before the closing whitespace belongs to the close.
                        int dashes = end;
                        while (dashes > 0 && builder[dashes - 1] == Characters.CommentMarkup)
                            dashes--;
                        builder.Remove(dashes, end - dashes);
                        return builder.Replace("--", string.Empty).ToString();
                    }
                    if (firstEnd < 0)
                    {
                        firstEnd = builder.Length;
                        lineNumber = reader.LineNumber;
                        linePosition = reader.LinePosition;
                    }
                }
                builder.Append(reader.CurrentChar);
                reader.ReadChar();
            }

            context.TraceSource.TraceEvent(TraceEventType.Error, 0, "Comment starting on {0} was not closed.", node.Context());
            if (firstEnd < 0)
                return builder.Replace("--", string.Empty).ToString();
            reader.Restore(builder.ToString(firstEnd, builder.Length - firstEnd), lineNumber, linePosition);
            // Consume the '>' that ends the comment.
            reader.ReadChar();
            builder.Length = firstEnd;
            return builder.Replace("--", string.Empty).ToString();
        }
    }
}
