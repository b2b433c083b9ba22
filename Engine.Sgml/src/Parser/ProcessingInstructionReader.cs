using System.Diagnostics;

namespace Engine.Sgml.Parser
{
    /// <summary>
    /// Reads a processing instruction, entered after "&lt;?". The target becomes the name and the
    /// trimmed text after it the value; SGML's '&gt;' and XML's "?&gt;" both end it.
    /// </summary>
    internal sealed class ProcessingInstructionReader : IElementReader
    {
        public SElement Read(SgmlStreamReader reader, SElement parent, Context context)
        {
            SElement node = context.PushNode(parent);
            node.NodeType = SgmlNodeType.ProcessingInstruction;
            node.Name = context.NameReader.ScanPrefixNameToken(reader) ?? string.Empty;

            string value = reader.CurrentChar == Characters.EndTagMarkup ? string.Empty : reader.ReadToEnd(Characters.EndTagMarkup);
            if (reader.EndOfStream)
                context.TraceSource.TraceEvent(TraceEventType.Error, 0, "Processing instruction starting on {0} was not closed.", node.Context());
            else reader.ReadChar();

            node.Value = value.TrimEnd(Characters.ProcessingInstructionMark).Trim();
            return node;
        }
    }
}
