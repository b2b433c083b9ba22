using Engine.Dtd.Schema;
using System.Diagnostics;

namespace Engine.Sgml.Parser
{
    /*
     * 3.2.1.1 Syntax rules and examples

        Elements begin with a start-tag, end with an end-tag, and 
        have their contents in between, for example:
         * <STARTTAG>The element content.</ENDTAG> 

        The element content can include a mixture of #PCDATA 
        (text) and child elements (the Davenport DTD 
        includes some examples).  End-tags may only be omitted 
        if minimization is specified for the element (using 
        the tag minimization "flags" in the element declaration).  
        Empty elements never take an end-tag.

        The tags for an element may use upper or lower-case 
        alphabetic characters, which may or may not be 
        significant.  Any digits allowed in names (except NMTOKENS) 
        may also appear in the tag.  The attributes for the tag 
        may be specified within the start-tag (see below).

        The Davenport DTD does not allow mixed case in names so 
        none of the examples in this document uses names with 
        mixed case.  However some real DTDs, including the HTML 
        DTD, do allow this and assume a name-case of preserve.
    */

    /// <summary>
    /// Reads an element start and end tag.
    /// </summary>
    sealed class ElementReader : IElementReader
    {
        AttributeReader attributeReader;

        /// <summary>
        /// Initalizes a instance of an element reader.
        /// </summary>
        /// <param name="attributeReader">The attribute reader to read the attribute.</param>
        public ElementReader(AttributeReader attributeReader)
        {
            Guard.ArgumentNotNull(attributeReader, "attributeReader");

            this.attributeReader = attributeReader;
        }

        /// <summary>
        /// Reads an element start or end tag.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="context">The context.</param>
        /// <returns>Returns the start or end tag.</returns>
        public SElement Read(SgmlStreamReader reader, SElement parent, Context context)
        {
            // The node is taken from the parent's node stack, so it may be a reused instance;
            // Clear must run before any field is set or values from an earlier tag would survive.
            SElement element = parent.Nodes.Push();
            element.Clear();
            element.Parent = parent;
            element.LineNumber = context.LineNumber;
            element.LinePosition = context.LinePosition;

            string token;

            // Called with the reader just past '<', so a leading '/' marks an end tag.
            if (reader.CurrentChar == '/')
            {
                // Read end tag
                reader.ReadChar();

                // Set node type
                element.NodeType = SgmlNodeType.EndElement;

                // A null token means no name could be scanned after the slash.
                token = context.NameReader.ScanPrefixNameToken(reader);

                // If no name has been returned, then we
                // assume that this is a wrong tag.
                if (token == null)
                    // Get the local name of the parent to named
                    // the element.
                    token = parent.Name;

                // The name must be set before InitializeDeclaration, which looks the declaration
                // up by it, matching case only when CaseSensitiveTags is on.
                element.Name = token;
                element.InitializeDeclaration(context.Schema, context.Behavior.CaseSensitiveTags);

                // Whitespace before '>' is skipped in end tags but not in start tags, where the
                // attribute reader is left positioned at the closing characters.
                if (reader.SkipWhitespace() == '>')
                    // Skip end character.
                    reader.ReadChar();

                else
                    // The end of the tag sequence is missing.
                    // We will continue anyway.
                    context.TraceSource.TraceEvent(TraceEventType.Error, 0,
                        "Expected end tag '>' sequence instead of '{0}'. {1}", reader.CurrentChar, reader.Context());
            }
            else
            {
                // Set the node type
                element.NodeType = SgmlNodeType.Element;

                // Read the start tag
                token = context.NameReader.ScanPrefixNameToken(reader);

                // If no name has been returned, then we
                // assume that this is a wrong tag.
                if (token == null)
                    // Get the local name of the parent to named
                    // the element.
                    token = parent.Name;

                // With no scanned name the start tag takes the parent's name, so "<>" inside a P
                // element reads as another P.
                element.Name = token;
                element.InitializeDeclaration(context.Schema, context.Behavior.CaseSensitiveTags);

                // Attributes
                attributeReader.Read(reader, element, context);

                // A '/' after the attributes marks the "<name/>" form; the '>' after it is
                // consumed by the check below.
                if (reader.CurrentChar == '/')
                {
                    // Skip empty element syntax
                    element.IsEmpty = true;

                    // We are reading a empty tag sequence
                    reader.ReadChar();
                }

                // When '>' is missing nothing is consumed, so the current character stays for the
                // next read.
                if (reader.CurrentChar == '>')
                    // Skip end character.
                    reader.ReadChar();
                else
                    // The start tag is missing the end tag character.
                    // We just trace the error and continu reading because
                    // we can guest that the user has missed this character
                    // while writing.
                    context.TraceSource.TraceEvent(TraceEventType.Error, 0,
                        "Start element '{0}' is missing '>'. {1}", element.LocalName, reader.Context());
            }
            
            // The element stays on the parent's stack; callers that only inspect it must Pop it
            // themselves.
            return element;
        }
    }
}
