using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Engine.Dtd.Schema;
using Engine.Sgml.Configuration;

namespace Engine.Sgml.Parser
{
    /// <summary>
    /// Holds what the readers share while a document is read: the behavior, the schema, the trace,
    /// the reader for each node type and the line information of the node being read.
    /// </summary>
    internal sealed class Context
    {
        public Context(ValidatorBehavior behavior, DtdSchema schema, TraceSource traceSource)
        {
            Guard.ArgumentNotNull(behavior, "behavior");
            Guard.ArgumentNotNull(schema, "schema");
            Guard.ArgumentNotNull(traceSource, "traceSource");

            Behavior = behavior;
            TraceSource = traceSource;
            EntityResolver = new EntityResolver(schema);
            NameReader = new NameReader();

            // Readers that share the builder use it only within one Read call.
            var builder = new StringBuilder();
            var attributeReader = new AttributeReader(builder);
            var textReader = new TextNodeReader(builder);
            Readers = new Dictionary<SgmlNodeType, IElementReader>();
            Readers.Add(SgmlNodeType.Element, new ElementReader(attributeReader));
            Readers.Add(SgmlNodeType.DocumentType, new DoctypeReader(attributeReader, builder));
            Readers.Add(SgmlNodeType.CDataSection, new CDataSectionReader());
            Readers.Add(SgmlNodeType.CData, new CDataReader(builder));
            Readers.Add(SgmlNodeType.Comment, new CommentReader(builder));
            Readers.Add(SgmlNodeType.ProcessingInstruction, new ProcessingInstructionReader());
            Readers.Add(SgmlNodeType.Text, textReader);
            Readers.Add(SgmlNodeType.WhiteSpace, textReader);
        }

        public ValidatorBehavior Behavior { get; private set; }

        /// <summary>
        /// Gets or sets the schema of the document; the entity resolver follows it.
        /// </summary>
        public DtdSchema Schema
        {
            get { return EntityResolver.Schema; }
            set { EntityResolver.Schema = value; }
        }

        public TraceSource TraceSource { get; private set; }

        public EntityResolver EntityResolver { get; private set; }

        public NameReader NameReader { get; private set; }

        public Dictionary<SgmlNodeType, IElementReader> Readers { get; private set; }

        /// <summary>
        /// Gets the line where the node being read starts.
        /// </summary>
        public int LineNumber { get; private set; }

        /// <summary>
        /// Gets the position in the line where the node being read starts.
        /// </summary>
        public int LinePosition { get; private set; }

        public void SetLineInfo(SgmlStreamReader reader)
        {
            LineNumber = reader.LineNumber;
            LinePosition = reader.LinePosition;
        }

        /// <summary>
        /// Pushes a cleared node onto the parent's nodes, placed at the current line information.
        /// </summary>
        public SElement PushNode(SElement parent)
        {
            SElement node = parent.Nodes.Push();
            node.Clear();
            node.Parent = parent;
            node.LineNumber = LineNumber;
            node.LinePosition = LinePosition;
            return node;
        }
    }
}
