namespace Engine.Sgml.Validation
{
    internal sealed class DoctypeValidator : IElementValidator
    {
        private SgmlDocument document;

        public DoctypeValidator(SgmlDocument document)
        {
            Guard.ArgumentNotNull(document, "document");

            this.document = document;
        }

        /// <summary>
        /// Keeps at most one document type declaration, placed first or right after an XML
        /// declaration. Any later duplicate is dropped.
        /// </summary>
        public SElement Validate(SElement element, SElement node)
        {
            if (node.NodeType == SgmlNodeType.Document)
            {
                // Position 0, or position 1 right after an XML declaration, is already correct.
                if (element.OrderIndex == 0 || (element.OrderIndex == 1 && node.FirstNode.IsXmlDeclaration()))
                    element.Parent = node;
                else
                {
                    // The document already has a declaration at position 0 or 1, so this one is
                    // removed.
                    if (HasDoctypeElement(node, element))
                        node.Nodes.Pop();
                    else
                    {
                        element.Parent = node;
                        if (document.DocumentType == SgmlDocumentType.Xml && node.FirstNode.IsXmlDeclaration())
                            element.Move(1);
                        else
                            element.Move(0);
                    }
                }
            }
            else
            {
                SElement root = node.Root;

                // A declaration found inside an element is popped if one already exists; otherwise
                // it is moved to the top of the document.
                if (HasDoctypeElement(root, element))
                    node.Nodes.Pop();
                else if (document.DocumentType == SgmlDocumentType.Xml && root.FirstNode.IsXmlDeclaration())
                    root.FirstNode.AddAfterSelf(element);
                else
                    root.FirstNode.AddBeforeSelf(element);
            }

            return node;
        }

        private static bool IsDoctypeElement(SElement element)
        {
            return element != null && element.NodeType == SgmlNodeType.DocumentType;
        }

        /// <summary>
        /// Only the first two positions are checked, because those are the only places a valid
        /// declaration can sit. The declaration being placed does not count.
        /// </summary>
        private static bool HasDoctypeElement(SElement element, SElement doctype)
        {
            if (IsDoctypeElement(element.Nodes.GetOrDefault(0)))
                return true;

            if (element.Nodes.GetOrDefault(1) != doctype && IsDoctypeElement(element.Nodes.GetOrDefault(1)))
                return true;

            return false;
        }
    }
}
