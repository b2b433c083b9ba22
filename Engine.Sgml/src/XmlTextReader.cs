using System.Xml;

namespace Engine.Sgml
{
    /// <summary>
    /// Represents a reader that provides token processing.
    /// </summary>
    internal class XmlTextReader : XmlReader
    {
        /// <summary>
        /// The current element of a XML node tree.
        /// </summary>
        private SElement element;

        /// <summary>
        /// The current node of an element.
        /// </summary>
        private SObject node;

        /// <summary>
        /// The attribute the reader was last positioned on; null until an attribute move runs, and
        /// again after MoveToElement, but not reset by the other element moves.
        /// </summary>
        private SAttribute attribute;

        /// <summary>
        /// The node type.
        /// </summary>
        private SgmlNodeType nodeType;

        /// <summary>
        /// Determines whether the attribute value is readed.
        /// </summary>
        private bool attributeValueReaded;

        /// <summary>
        /// The read state.
        /// </summary>
        private ReadState readState;

        /// <summary>
        /// Constructs a root document XML text reader.
        /// </summary>
        /// <param name="document">A SGML document.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="document"/> is null.</exception>
        internal XmlTextReader(SElement document)
        {
            // The reader walks the given element's subtree in place, so the tree must not change
            // while reading.
            Guard.ArgumentNotNull(document, "document");

            element = document;
            node = element;
            // The reader starts in the Initial state on the document itself; the first Read moves
            // to its first child.
            nodeType = document.NodeType;
        }

        /// <summary>When overridden in a derived class, gets the number of attributes on the current node.</summary>
        /// <returns>The number of attributes on the current node.</returns>
        public override int AttributeCount
        {
            // Counts every attribute of the current element, including reserved namespace
            // attributes that the attribute moves skip over.
            get { return element.Attributes.Count; }
        }

        /// <summary>When overridden in a derived class, gets the base URI of the current node.</summary>
        /// <returns>Always String.Empty: the nodes carry no base URI.</returns>
        public override string BaseURI
        {
            get { return string.Empty; }
        }

        public override void Close()
        {
        }

        /// <summary>When overridden in a derived class, gets the depth of the current node in the XML document.</summary>
        /// <returns>The depth of the current node in the XML document.</returns>
        public override int Depth
        {
            get { return element.Depth; }
        }

        /// <summary>When overridden in a derived class, gets a value indicating whether the current node is at the end of the stream or a reader is closed.</summary>
        /// <returns>Returns true if the current node is at the end of the stream or if the reader is closed; otherwise, false.</returns>
        public override bool EOF
        {
            // EOF is true only after Read has run off the end; Close does not change the state.
            get { return ReadState == System.Xml.ReadState.EndOfFile; }
        }

        /// <summary>When overridden in a derived class, gets the value of the attribute with the specified index.</summary>
        /// <returns>The value of the specified attribute. This method does not move the reader.</returns>
        /// <param name="i">The index of the attribute. The index is zero-based. (The first attribute has index 0.)</param>
        /// <exception cref="System.ArgumentException">No attribute exists at the specified index.</exception>
        public override string GetAttribute(int i)
        {
            // The collection indexer is expected to return null for a missing index, which is
            // turned into the ArgumentException the XmlReader contract requires.
            SAttribute attribute = element.Attributes[i];
            if (object.ReferenceEquals(attribute, null))
                throw new System.ArgumentException("Could not found attribute with specified index.");

            return attribute.Value;
        }

        /// <summary>
        /// Namespaces are not tracked, so the namespace URI is ignored and lookup is by name alone.
        /// </summary>
        public override string GetAttribute(string name, string namespaceURI)
        {
            return GetAttribute(name);
        }

        /// <summary>Gets the value of the attribute with the specified <see cref="LocalName"/>. </summary>
        /// <returns>
        /// The value of the specified attribute, or null if the attribute is not found.
        /// </returns>
        /// <param name="name">The local name of the attribute.</param>
        public override string GetAttribute(string name)
        {
            SAttribute attribute = element.Attributes[name];
            if (object.ReferenceEquals(attribute, null))
                return null;
            else
                return attribute.Value;
        }

        /// <summary>When overridden in a derived class, gets a value indicating whether the current node is an empty element (for example, &lt;MyElement/&gt;).</summary>
        /// <returns>Return true if the current element is empty or has no child nodes; otherwise, false.</returns>
        public override bool IsEmptyElement
        {
            // An element with no child nodes is reported as empty even if the source wrote it with
            // an end tag, so consumers such as XmlWriter emit it as a self-closing tag and no end
            // element is produced for it.
            get { return element.IsEmpty || element.Nodes.Count == 0; }
        }

        /// <summary>When overridden in a derived class, gets the local name of the current node.</summary>
        /// <returns>The name of the current node with the prefix removed.</returns>
        public override string LocalName
        {
            get { return node.LocalName; }
        }

        /// <summary>When overridden in a derived class, resolves a namespace prefix in the current element's scope.</summary>
        /// <param name="prefix">The prefix whose namespace URI you wish to find.</param>
        /// <exception cref="System.NotSupportedException">Always.</exception>
        public override string LookupNamespace(string prefix)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Namespaces are not tracked, so the namespace argument is ignored.
        /// </summary>
        public override bool MoveToAttribute(string name, string ns)
        {
            return MoveToAttribute(name);
        }

        /// <summary>When overridden in a derived class, moves to the attribute with the specified <paramref name="name"/>.</summary>
        /// <returns>true if the attribute is found; otherwise, false.</returns>
        /// <param name="name">The qualified name of the attribute.</param>
        public override bool MoveToAttribute(string name)
        {
            // On a miss the reader stays where it is.
            SAttribute found = element.Attributes[name];
            if (object.ReferenceEquals(found, null))
                return false;

            attribute = found;
            node = attribute;
            nodeType = SgmlNodeType.Attribute;
            attributeValueReaded = false;
            return true;
        }

        /// <summary>
        /// When overridden in a derived class, moves to the element that contains the current attribute.
        /// </summary>
        /// <returns>
        /// true if the reader is positioned on an attribute (the reader moves to its element);
        /// otherwise, false (the position of the reader does not change).
        /// </returns>
        public override bool MoveToElement()
        {
            // From an attribute the parent is its owning element, and the reader returns to it.
            // On any other node the reader stays.
            if (nodeType != SgmlNodeType.Attribute)
                return false;

            element = node.Parent;
            node = element;
            attribute = null;

            nodeType = element.NodeType;


            return true;
        }

        /// <summary>When overridden in a derived class, moves to the first attribute.</summary>
        /// <returns>true if an attribute exists (and the reader moves to the first attribute); otherwise, false (the position of the reader does not change).</returns>
        public override bool MoveToFirstAttribute()
        {
            if (element.HasAttributes)
            {
                attribute = element.Attributes.FirstElement;
                // Namespace attributes with a reserved value are hidden from consumers; skipping
                // them through MoveToNextAttribute keeps the rule in one place.
                if (attribute.IsNamespace() && SAttribute.NamespaceReserved(attribute.Value))
                    return MoveToNextAttribute();

                node = attribute;
                nodeType = SgmlNodeType.Attribute;
                attributeValueReaded = false;
                return true;
            }

            return false;
        }

        /// <summary>When overridden in a derived class, moves to the next attribute.</summary>
        /// <returns>true if there is a next attribute; false if there are no more attributes.</returns>
        public override bool MoveToNextAttribute()
        {
            // A null cursor, or one left on another element, means no attribute of this element
            // has been visited yet, so the walk starts at the element's first attribute.
            if (object.ReferenceEquals(attribute, null) || attribute.Parent != element)
                attribute = element.FirstAttribute;
            else
                attribute = attribute.NextAttribute;

            if (object.ReferenceEquals(attribute, null))
                return false;
            // This recurses once for each hidden attribute in a row; a run of reserved namespace
            // attributes is skipped one by one.
            if (attribute.IsNamespace() && SAttribute.NamespaceReserved(attribute.Value))
                return MoveToNextAttribute();

            node = attribute;
            nodeType = SgmlNodeType.Attribute;
            // Each new attribute starts in the Attribute state; ReadAttributeValue switches it to
            // report as Text.
            attributeValueReaded = false;

            return true;
        }

        /// <summary>When overridden in a derived class, gets the <see cref="System.Xml.XmlNameTable"/> associated with this implementation.</summary>
        /// <returns>The XmlNameTable enabling you to get the atomized version of a string within the node.</returns>
        public override System.Xml.XmlNameTable NameTable
        {
            get { return SName.NameTable; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the namespace URI (as defined in the W3C Namespace specification) of the node on which the reader is positioned.
        /// </summary>
        /// <returns>
        /// The namespace of namespace declarations (xmlns attributes) for those; otherwise
        /// String.Empty, since the tree has no namespaces.
        /// </returns>
        public override string NamespaceURI
        {
            // XML writers accept an xmlns attribute only in the reserved xmlns namespace.
            get
            {
                if (nodeType == SgmlNodeType.Attribute && !attributeValueReaded && ((SAttribute)node).IsNamespace())
                    return "http://www.w3.org/2000/xmlns/";
                return string.Empty;
            }
        }

        /// <summary>When overridden in a derived class, gets the type of the current node.</summary>
        /// <returns>One of the <see cref="XmlNodeType"/> values representing the type of the current node.</returns>
        /// <exception cref="System.InvalidOperationException">Unknown node type.</exception>
        public override XmlNodeType NodeType
        {
            get
            {
                switch (nodeType)
                {
                    case SgmlNodeType.None:
                        return XmlNodeType.None;

                    case SgmlNodeType.DocumentType:
                        return XmlNodeType.DocumentType;

                    case SgmlNodeType.Document:
                        return XmlNodeType.Document;

                    case SgmlNodeType.Element:
                        return XmlNodeType.Element;

                    case SgmlNodeType.Attribute:
                        // After ReadAttributeValue the same attribute node is reported as its text
                        // child, which is how XmlReader exposes attribute values.
                        return (attributeValueReaded) ? XmlNodeType.Text : XmlNodeType.Attribute;

                    case SgmlNodeType.WhiteSpace:
                        return XmlNodeType.Whitespace;

                    case SgmlNodeType.SignificantWhiteSpace:
                        return XmlNodeType.SignificantWhitespace;

                    case SgmlNodeType.Text:
                    // Unparsed character data is exposed as plain text, not as a CDATA section.
                    case SgmlNodeType.CData:
                        return XmlNodeType.Text;

                    case SgmlNodeType.Comment:
                        return XmlNodeType.Comment;

                    case SgmlNodeType.EndElement:
                        return XmlNodeType.EndElement;

                    case SgmlNodeType.CDataSection:
                        return XmlNodeType.CDATA;

                    // Conditional sections are passed through as text.
                    case SgmlNodeType.Condition:
                        return XmlNodeType.Text;

                    case SgmlNodeType.ProcessingInstruction:
                        // A processing instruction named as the XML declaration is reported with
                        // the dedicated node type so writers treat it correctly.
                        if (element.IsXmlDeclaration())
                            return XmlNodeType.XmlDeclaration;

                        return XmlNodeType.ProcessingInstruction;
                }

                throw new System.InvalidOperationException("Unknown the node type of an element.");
            }
        }

        /// <summary>When overridden in a derived class, gets the namespace prefix associated with the current node.</summary>
        /// <returns>The namespace prefix associated with the current node.</returns>
        public override string Prefix
        {
            get { return node.Prefix; }
        }

        /// <summary>When overridden in a derived class, reads the next node from the stream.</summary>
        /// <returns>
        /// true if the next node was read successfully; false if there are no more nodes to read.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">Unknown the read state.</exception>
        public override bool Read()
        {
            switch (ReadState)
            {
                case System.Xml.ReadState.Closed:
                    return false;

                case System.Xml.ReadState.EndOfFile:
                    return false;

                case System.Xml.ReadState.Error:
                    return false;

                case System.Xml.ReadState.Initial:
                    // An empty document goes straight to EndOfFile, and the first Read returns
                    // false.
                    if (element.HasElements && MoveToFirstChildElement())
                        readState = System.Xml.ReadState.Interactive;
                    else
                        readState = System.Xml.ReadState.EndOfFile;
                    return (readState == System.Xml.ReadState.Interactive);

                case System.Xml.ReadState.Interactive:
                    // After an end element, the subtree is done, so reading goes on with the next
                    // sibling or climbs higher.
                    if (nodeType == SgmlNodeType.EndElement)
                        return MoveToNextElement();
                    // Descend first; if no child can be entered, go on to the sibling, which gives
                    // document order.
                    if (element.HasElements)
                        return MoveToFirstChildElement() || MoveToNextElement();
                    return MoveToNextElement(); 

                default:
                    throw new System.InvalidOperationException("Unknown the read state.");
            }
        }

        private bool MoveToFirstChildElement()
        {
            if (element.HasElements)
            {
                element = element.Nodes.FirstElement;
                nodeType = element.NodeType;
                node = element;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves to the next sibling, or climbs to the parent and reports it as its end element.
        /// The walk stops when the top-level element under the document (or a parentless node) runs
        /// out of siblings, so the document itself never yields an end element.
        /// </summary>
        private bool MoveToNextElement()
        {
            SElement next = element.NextNode;
            if (next == null)
            {
                if (element.Parent == null || element.Parent.NodeType == SgmlNodeType.Document)
                {
                    readState = System.Xml.ReadState.EndOfFile;
                    return false;
                }

                element = element.Parent;
                nodeType = SgmlNodeType.EndElement;
            }
            else
            {
                element = next;
                nodeType = element.NodeType;
            }

            node = element;
            return true;
        }

        /// <summary>
        /// The node does not move: the same attribute is reported as Text until the next attribute
        /// move. The second call returns false, so each value is a single text node.
        /// </summary>
        public override bool ReadAttributeValue()
        {
            if (attributeValueReaded)
                return false;

            attributeValueReaded = true;
            return true;
        }


        /// <summary>When overridden in a derived class, gets the state of the reader.</summary>
        /// <returns>
        /// One of the <see cref="ReadState"/> values.
        /// </returns>
        public override ReadState ReadState
        {
            get { return readState; }
        }

        public override void ResolveEntity()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>When overridden in a derived class, gets the text value of the current node.
        /// </summary>
        /// <returns>
        /// The value of the current node.
        /// </returns>
        public override string Value
        {
            get { return node.Value; }
        }

        /// <summary>When overridden in a derived class, gets a value indicating whether the current node can have a XmlReader.Value.
        /// </summary>
        /// <returns>
        /// true if the value of the current node is neither null nor empty; otherwise, false.
        /// </returns>
        public override bool HasValue
        {
            // An empty string counts as no value, which differs from XmlReader, where elements
            // with empty text still have a value.
            get { return !string.IsNullOrEmpty(node.Value); }
        }
    }
}
