/*
 * Parses input in one loop: it detects the kind of node at the current character, reads the node
 * with the matching reader from Context.Readers, and passes it to the validator for its node type.
 * Whatever node that validator returns becomes the current parent for the next read. Whitespace
 * and comments go to different validators depending on the document's behavior flags. The loop
 * ends at end of stream, and the root element validator then receives the document root together
 * with the last current node. The Context built from the document's behavior, schema and trace
 * source is shared by every reader during the parse.
 */
using System.IO;
using System.Xml;
using Engine.Dtd.Schema;
using Engine.Sgml.Validation;
using Engine.Sgml.Validation.Rules;

namespace Engine.Sgml.Parser
{
    /// <summary>
    /// Reads a document into the tree of an SGML document node by node. Each node read goes through
    /// its validator, which returns the node that becomes current.
    /// </summary>
    internal sealed class SgmlParser
    {
        SgmlDocument document;
        StartElementValidator startElementValidator;
        EndElementValidator endElementValidator;
        WhiteSpaceValidator whiteSpaceValidator = new WhiteSpaceValidator();
        IgnoreWhiteSpaceValidator ignoreWhiteSpaceValidator = new IgnoreWhiteSpaceValidator();
        IgnoreCommentValidator ignoreCommentValidator = new IgnoreCommentValidator();
        DoctypeValidator doctypeValidator;
        ProcessingInstructionValidator processingInstructionValidator;
        RootElementValidator rootElementValidator;

        public SgmlParser(SgmlDocument document, ValidationRuleCollection rules)
        {
            Guard.ArgumentNotNull(document, "document");
            Guard.ArgumentNotNull(rules, "rules");

            this.document = document;
            Context = new Context(document.ValidatorBehavior, document.Schema, document.TraceSource);
            startElementValidator = new StartElementValidator(rules, document.TraceSource);
            endElementValidator = new EndElementValidator(rules);
            doctypeValidator = new DoctypeValidator(document);
            processingInstructionValidator = new ProcessingInstructionValidator(document);
            rootElementValidator = new RootElementValidator(document);
        }

        public Context Context { get; private set; }

        /// <summary>
        /// Appends the nodes read to the document node, then gathers them under the root element.
        /// </summary>
        public void Parse(TextReader textReader)
        {
            Guard.ArgumentNotNull(textReader, "textReader");

            var reader = new SgmlStreamReader(textReader);
            // Primes the reader so CurrentChar holds the first character before DetectNodeType
            // inspects it.
            reader.ReadChar();
            SElement node = document.Root;
            while (true)
            {
                // Line info is captured before detection consumes any markup, so it points at the
                // start of the node.
                Context.SetLineInfo(reader);
                SgmlNodeType type = DetectNodeType(reader, node);
                if (type == SgmlNodeType.None)
                    break;

                // The switch uses the node type returned by the reader, not the detected type.
                // Text, CData and CDataSection nodes match no case, so the current node stays the
                // same for them.
                SElement element = Context.Readers[type].Read(reader, node, Context);
                switch (element.NodeType)
                {
                    case SgmlNodeType.Element:
                        node = startElementValidator.Validate(element, node);
                        break;
                    case SgmlNodeType.EndElement:
                        node = endElementValidator.Validate(element, node);
                        break;
                    case SgmlNodeType.WhiteSpace:
                        if (Context.Behavior.PreserveWhitespace)
                            node = whiteSpaceValidator.Validate(element, node);
                        else node = ignoreWhiteSpaceValidator.Validate(element, node);
                        break;
                    case SgmlNodeType.Comment:
                        // When comments are kept, nothing is done here and the current node is
                        // unchanged.
                        if (Context.Behavior.IgnoreComments)
                            node = ignoreCommentValidator.Validate(element, node);
                        break;
                    case SgmlNodeType.DocumentType:
                        node = doctypeValidator.Validate(element, node);
                        break;
                    case SgmlNodeType.ProcessingInstruction:
                        node = processingInstructionValidator.Validate(element, node);
                        break;
                }
            }
            // The last current node may be an element still open when the input ended.
            rootElementValidator.Validate(document.Root, node);
        }

        /// <summary>
        /// Tells what kind of node starts at the current character. For markup it consumes "&lt;"
        /// (and "!", "![" or "?"), leaving the reader where the node's reader begins; text is not
        /// consumed. Inside an element declared CDATA everything but an end tag is CDATA.
        /// </summary>
        public static SgmlNodeType DetectNodeType(SgmlStreamReader reader, SElement parent)
        {
            // Returning None is what ends the loop in Parse.
            if (reader.EndOfStream)
                return SgmlNodeType.None;

            char next = reader.PeekChar();
            // This check comes before the CDATA test so that an end tag can close a CDATA element.
            // Only "<" is consumed, leaving "/" as the current character, and it is reported as
            // Element, so the node reader must tell end tags apart.
            if (reader.CurrentChar == Characters.StartTagMarkup && next == Characters.ClosingTagMarkup)
            {
                reader.ReadChar();
                return SgmlNodeType.Element;
            }
            // Inside CDATA content nothing is consumed; the text starts at the current character.
            if (parent.ContentModelType() == DContentModelType.CData)
                return SgmlNodeType.CData;
            // A "<" that StartsMarkup rejects is read as text. Whitespace is judged by the current
            // character alone, so " a" is reported as WhiteSpace.
            if (reader.CurrentChar != Characters.StartTagMarkup || !TextNodeReader.StartsMarkup(next))
                return XmlConvert.IsWhitespaceChar(reader.CurrentChar) ? SgmlNodeType.WhiteSpace : SgmlNodeType.Text;

            reader.ReadChar();
            switch (next)
            {
                // "<![" leaves the reader past "[" as CDataSection. "<!" followed by a letter is
                // DocumentType, and anything else, such as "<!-", is Comment, with the reader left
                // on that character.
                case Characters.ExclamationPoint:
                    reader.ReadChar();
                    if (reader.CurrentChar == Characters.LeftBracket)
                    {
                        reader.ReadChar();
                        return SgmlNodeType.CDataSection;
                    }
                    return char.IsLetter(reader.CurrentChar) ? SgmlNodeType.DocumentType : SgmlNodeType.Comment;
                case Characters.ProcessingInstructionMark:
                    reader.ReadChar();
                    return SgmlNodeType.ProcessingInstruction;
                // Here next is the first character of the tag name, and it is now the current
                // character.
                default:
                    return SgmlNodeType.Element;
            }
        }
    }
}
