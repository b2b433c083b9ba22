using System;
using System.Text;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Engine.Sgml.Parser;

namespace Engine.Sgml.Decoding
{
    /// <summary>
    /// Detects meta information about the document. e.g. encoding. 
    /// </summary>
    sealed class Detector
    {
        /// <summary>
        /// Defines the regular expression for detecting content types.
        /// RFC 2045: Multipurpose Internet Mail Extensions (MIME)
        /// part one: Format of Internet Message Bodies
        /// tspecials := "(" / ")" / "<" / ">" / "@" /
        ///              "," / ";" / ":" / "\" / <">
        ///              "/" / "[" / "]" / "?" / "="
        /// token := 1*<any (US-ASCII) CHAR except SPACE, CTLs or tspecials>
        /// type := discrete-type / composite-type
        /// discrete-type := "text" / "image" / "audio" / "video" /
        ///                  "application" / extension-token
        /// composite-type := "message" / "multipart" / extension-token
        /// extension-token := x-token
        /// x-token := "X-" token
        /// </summary>
        static Regex contentTypeRegex = new Regex(@"((?'type'[!#-'*-+\-.0-9A-Z^-z|~]+)\s*\/\s*(?'subtype'[!#-'*-+\-.0-9A-Z^-z|~]+))+(?'parameter'\s*;\s*(?'attribute'[!#-'*-+\-.0-9A-Z^-z|~]+)\s*=\s*(?'value'[!#-'*-+\-.0-9A-Z^-z|~]+))?", RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);

        static Detector()
        {
            // Code pages such as windows-1251 that META tags name are not built in.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
        
        /// <summary>
        /// Detects encoding from <see cref="Content-Type"/>;
        /// </summary>
        /// <param name="contentType">The MIME content type value.</param>
        /// <returns>Returns an appropriated Encoding.</returns>
        public static Encoding DetectEncoding(string contentType)
        {
            Guard.ArgumentNotNull(contentType, "contentType");

            // Only the first match is examined for a charset, and only one parameter is captured,
            // so "text/html; q=1; charset=utf-8" yields no encoding.
            if (contentTypeRegex.Match(contentType) is Match match && match.Success)
            {
                // The charset name compares case-insensitively, so "CharSet" is accepted.
                if (match.Groups["parameter"].Success && string.Equals(match.Groups["attribute"].Value, "charset", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // Encoding.GetEncoding throws ArgumentException for names it does not
                        // know; that case falls through to null rather than failing detection.
                        return Encoding.GetEncoding(match.Groups["value"].Value);
                    }
                    catch (ArgumentException)
                    {
                        // Unknown encoding name.
                    }
                }
            }
            
            // Null means no usable charset and lets the caller try another source.
            return null;
        }

        /// <summary>
        /// Detects the document type from a MIME type declaration defined in the <see cref="Content-Type"/> header.
        /// </summary>
        /// <param name="contentType">The content type.</param>
        /// <returns>Returns the correct document type.</returns>
        public static SgmlDocumentType DetectDocumentType(string contentType)
        {
            Debug.Assert(contentType != null);

            Guard.ArgumentNotNull(contentType, "contentType");

            // The pattern has no anchors, so a value listing several media types is scanned match
            // by match until a known type appears.
            if (contentTypeRegex.Match(contentType) is Match match && match.Success)
            {
                do
                {
                    string type = match.Groups["type"].Value;


                    // Type and subtype compare case-insensitively, so "Text/HTML" maps to Html.
                    if (string.Equals(type, "text", StringComparison.OrdinalIgnoreCase))
                    {
                        // Once we have the type of text we access sub-type
                        string subType = match.Groups["subtype"].Value;

                        // HTML
                        if (string.Equals(subType, "html", StringComparison.OrdinalIgnoreCase))
                            return SgmlDocumentType.Html;

                        // XML
                        if (string.Equals(subType, "xml", StringComparison.OrdinalIgnoreCase))
                            return SgmlDocumentType.Xml;
                    }
                    else if (string.Equals(type, "application", StringComparison.OrdinalIgnoreCase))
                    {
                        // "application/xhtml+xml" is the only application subtype mapped to Html;
                        // the other listed XML-based subtypes map to Xml.
                        string subType = match.Groups["subtype"].Value;

                        // XML
                        if (string.Equals(subType, "xml", StringComparison.OrdinalIgnoreCase))
                            return SgmlDocumentType.Xml;

                        // HTML
                        if (string.Equals(subType, "xhtml+xml", StringComparison.OrdinalIgnoreCase))
                            return SgmlDocumentType.Html;

                        // MATHML
                        if (string.Equals(subType, "mathml+xml", StringComparison.OrdinalIgnoreCase))
                            return SgmlDocumentType.Xml;

                        // XSLT
                        if (string.Equals(subType, "xslt+xml", StringComparison.OrdinalIgnoreCase))
                            return SgmlDocumentType.Xml;

                        // RSS for news feeds
                        if (string.Equals(subType, "rdf+xml", StringComparison.OrdinalIgnoreCase))
                            return SgmlDocumentType.Xml;

                        // SVG
                        if (string.Equals(subType, "svg+xml", StringComparison.OrdinalIgnoreCase))
                            return SgmlDocumentType.Xml;

                        // XML DTD
                        if (string.Equals(subType, "xml-dtd", StringComparison.OrdinalIgnoreCase))
                            return SgmlDocumentType.Xml;
                    }

                    // Unrecognised type/subtype pairs are skipped, and the loop ends when no
                    // further match exists.
                    match = match.NextMatch();
                }
                while (match.Success);
            }

            // Unknown is returned both for a non-matching value and for types not listed above.
            return SgmlDocumentType.Unknown;
        }

        /// <summary>
        /// The original document type is xml and some external or internal declaration
        /// is expecting which encoding is the target apply.
        /// </summary>
        /// <param name="reader">The stream reader.</param>
        /// <param name="root">The root container of document.</param>
        /// <param name="context">The context is going to give us which encoding can be used.</param>
        /// <returns>Returns an appropriated Encoding.</returns>
        public static Encoding DetectEncodingFromXmlDeclaration(SgmlStreamReader reader, SElement root, Context context)
        {
            Guard.ArgumentNotNull(reader, "reader");
            Guard.ArgumentNotNull(root, "root");
            Guard.ArgumentNotNull(context, "context");

            // In case of XML documents the first statement can be
            // '<?xml ... ?>' and this statement determinate the 
            // encoding of the document. So we need to check if the first
            // PI is a '<?xml ... ?>'

            // Move reader to the next char
            reader.ReadChar();

            // The reader is advanced once before this check, so the first character read becomes
            // current.
            if (!reader.EndOfStream)
            {
                // Skip whitespaces that is allowed on the first position
                reader.SkipWhitespace();

                // Initalize line informations
                context.SetLineInfo(reader);

                // Only the first node after leading whitespace is examined; this method never
                // loops.
                SgmlNodeType type = SgmlParser.DetectNodeType(reader, root);

                switch (type)
                {
                    case SgmlNodeType.ProcessingInstruction:
                        {
                            IElementReader elementReader = context.Readers[SgmlNodeType.ProcessingInstruction];
                            // The processing instruction reader pushes the node onto root, which
                            // is why it is popped below when no encoding is returned.
                            SElement element = elementReader.Read(reader, root, context);

                            // The declaration keeps its pseudo-attributes in its value.
                            Match match = Regex.Match(element.Value, @"encoding\s*=\s*[""']([^""']*)");
                            string encoding = match.Success ? match.Groups[1].Value : null;
                            if (encoding != null)
                            {
                                try
                                {
                                    // On success the method returns before the Pop, so the
                                    // declaration node stays on root's stack.
                                    return Encoding.GetEncoding(encoding);
                                }
                                catch (ArgumentException)
                                {
                                    // Unknown encoding name.
                                }
                            }

                            // We remove the PI from the stream because we don't need it,
                            // we only want the encoding attribute.
                            root.Nodes.Pop();
                        }
                        break;
                    // None means the stream has no further node to read.
                    case SgmlNodeType.None:
                        // There is no another node to scanning. We done.
                        return null;
                    default:
                        {
                            // Try found a compatible reader for other node types
                            if (context.Readers.TryGetValue(type, out var otherReader))
                            {
                                // Any other first node is read only to consume it and then
                                // discarded; no encoding comes from it.
                                otherReader.Read(reader, root, context);

                                root.Nodes.Pop();
                            }
                            else
                            {
                                // If there is no compatible reader, it means that the parser
                                // is incompatible.
                                throw new InvalidOperationException();
                            }
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// The original document type is Html and we need to find in the header which encoding
        /// are the target of this document.
        /// </summary>
        /// <param name="reader">The stream reader.</param>
        /// <param name="root">The root element.</param>
        /// <param name="context">The context.</param>
        /// <returns>Returns an appropriated Encoding.</returns>
        public static Encoding DetectEncodingFromMetaTag(SgmlStreamReader reader, SElement root, Context context)
        {
            Guard.ArgumentNotNull(reader, "reader");
            Guard.ArgumentNotNull(root, "root");
            Guard.ArgumentNotNull(context, "context");

            // Skip any whitespaces that before the first PI
            reader.SkipWhitespace();

            // Unlike the XML declaration check, this scans every node until the stream ends or an
            // encoding is found.
            if (!reader.EndOfStream)
            {
                // Get element reader
                IElementReader metaReader = context.Readers[SgmlNodeType.Element];

                do
                {
                    // Initalize line informations
                    context.SetLineInfo(reader);

                    // Detect the next node. We ignore all other tags until we find the
                    // required META tag.
                    SgmlNodeType type = SgmlParser.DetectNodeType(reader, root);

                    switch (type)
                    {
                        case SgmlNodeType.Element:
                            {
                                // Read element
                                SElement element = metaReader.Read(reader, root, context);

                                // We need to find the META tag and test if name of element
                                // is equal to meta
                                if (element.LocalName.Equals("meta", StringComparison.OrdinalIgnoreCase))
                                {
                                    // A charset attribute is tried before http-equiv, so '<meta
                                    // charset="utf-8">' wins over a content-type on the same tag.
                                    string charset = (string)element.Attribute("charset");

                                    // The <META charset="utf-8" /> is only going to give
                                    // us the encoding and are not going to need to parse 
                                    // the content-type of the document.
                                    if (charset != null)
                                    {
                                        try
                                        {
                                            // On return the META element is left on root's stack;
                                            // only unused elements are popped.
                                            return Encoding.GetEncoding(charset);
                                        }
                                        catch (ArgumentException)
                                        {
                                            // Unknown encoding name.
                                        }
                                    }

                                    // The HTML 4.01 specification says that this META tag
                                    // should have an attribute called "http-equiv" with
                                    // the value "content-type". So we need to check if
                                    // "http-equiv" has the value "content-type".
                                    string contentType = (string)element.Attribute("http-equiv");
                                    // http-equiv compares case-insensitively, so "Content-Type"
                                    // qualifies.
                                    if (contentType != null && contentType.Equals("content-type", StringComparison.OrdinalIgnoreCase))
                                    {
                                        string content = (string)element.Attribute("content");
                                        if (content != null)
                                        {
                                            // <META> tags often include information about the character
                                            // encoding used to create a document.
                                            Encoding encoding = Detector.DetectEncoding(content);
                                            if (encoding != null)
                                            {
                                                // When we found the encoding we stop
                                                // the looking for encodings.
                                                return encoding;
                                            }
                                        }
                                    }
                                }
                                // The element is not needed any more, so we remove it
                                // from the stack and continue the detection.
                                root.Nodes.Pop();
                            }
                            break;
                        case SgmlNodeType.None:
                            // There is no another node to scanning. We done.
                            return null;
                        default:
                            {
                                // Try found a compatible reader for other node types
                                if (context.Readers.TryGetValue(type, out var otherReader))
                                {
                                    // Other node types are consumed and popped so the scan can
                                    // move on to later META tags.
                                    otherReader.Read(reader, root, context);

                                    root.Nodes.Pop();
                                }
                                else
                                {
                                    // If there is no compatible reader, it means that the parser
                                    // is incompatible.
                                    throw new InvalidOperationException();
                                }
                            }
                            break;
                    }
                }
                while (!reader.EndOfStream);
            }

            return null;
        }

        /// <summary>
        /// Reads a byte order mark, or the encoded bytes of a leading '&lt;', at buffer[index] and
        /// advances index past a matched mark. Returns null when fewer than four bytes remain or
        /// nothing matches, with index unchanged and a null encoding.
        /// </summary>
        public static Decoder DetectDecoderFromByteOrderMarks(byte[] buffer, ref int index, int length, out Encoding encoding)
        {
            encoding = null;
            // Check if have enough byte to determine its encoding.
            if (4 <= length - index)
            {
                // We use a 4-byte read operation to reduce the
                // overhead of the byte-based encoding detection.

                uint prediction = (((uint)buffer[index]) << 24) | ((((uint)buffer[index + 1]) << 16)) | ((((uint)buffer[index + 2]) << 8) | buffer[index + 3]);

                switch (prediction)
                {
                    case 0x0000FEFF:
                        {
                            // UCS-4 BigEndianEncoding
                            index += 4;
                            encoding = new UTF32Encoding(true, false);
                            return new Ucs4DecoderBigEndian();
                        }
                    // 0x0000003C is '<' as four bytes with its value byte last; it has no byte
                    // order mark to skip, so the '<' stays to be decoded.
                    case 0x0000003C:
                        encoding = new UTF32Encoding(true, false);
                        return new Ucs4DecoderBigEndian();
                    case 0xFFFE0000:
                        {
                            // UCS-4 LittleEndianEncoding
                            index += 4;
                            encoding = new UTF32Encoding(false, false);
                            return new Ucs4DecoderLittleEndian();
                        }
                    case 0x3C000000:
                        encoding = new UTF32Encoding(false, false);
                        return new Ucs4DecoderLittleEndian();
                }

                // Get the first three bytes.
                uint prediction3 = prediction >> 8;

                // UTF-8 byte order mark EF BB BF.
                if (prediction3 == 0xEFBBBF)
                {
                    // Only the three mark bytes are skipped, so the fourth byte is decoded as
                    // content.
                    index += 3;
                    return (encoding = Encoding.UTF8).GetDecoder();
                }

                // Get the first two bytes.
                prediction = prediction3 >> 8;

                // The four-byte checks run first because FF FE FF FE would otherwise match the
                // two-byte FF FE case.
                switch (prediction)
                {
                    // 0xFEFF: This is a encoding signature
                    // for "UCS-2".
                    case 0x0000FEFF:
                        {
                            index += 2;

                            // UTF-16/UCS-2, big-endian
                            return (encoding = Encoding.BigEndianUnicode).GetDecoder();
                        }
                    // 0x003C is '<' in UTF-16 big-endian; without a mark nothing is skipped.
                    case 0x0000003C:
                        return (encoding = Encoding.BigEndianUnicode).GetDecoder();
                    case 0x0000FFFE:
                        {
                            index += 2;

                            // Little-endian UTF-16 with no byte order mark emitted, matching FF FE
                            // or '<' as 3C 00.
                            return (encoding = new UnicodeEncoding(false, false)).GetDecoder();
                        }
                    case 0x00003C00:
                        return (encoding = new UnicodeEncoding(false, false)).GetDecoder();
                }
            }

            return null;
        }
    }
}
