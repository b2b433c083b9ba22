
namespace Engine.Sgml.Validation
{
	/// <summary>
	/// Provides a mechanism of validation of SGML-document from processing instructions.
	/// </summary>
	internal sealed class ProcessingInstructionValidator : IElementValidator
	{
        private SgmlDocument document;

		/// <summary>
		/// Creates a new instance of the ProcessingInstructionValidator class.
		/// </summary>
		/// <param name="document">The SGML-document.</param>
		public ProcessingInstructionValidator(SgmlDocument document)
		{
			Guard.ArgumentNotNull(document, "document");
            this.document = document;
		}

        /// <summary>
        /// Performs validation of the SGML-document.
        /// </summary>
        /// <param name="element">The element to validate.</param>
        /// <param name="node">The current state of the SGML-document.</param>
        /// <returns>The current state of the SGML-document after validation.</returns>
		public SElement Validate(SElement element, SElement node)
		{
			// An XML declaration makes the document XML. If it is not first, it is moved to
			// position 0, unless a processing instruction already leads, in which case Nodes.Pop()
			// is called instead.
			if (element.IsXmlDeclaration())
			{
                if (node.NodeType == SgmlNodeType.Document)
				{
					document.DocumentType = SgmlDocumentType.Xml;
					if (element.OrderIndex != 0)
					{
						if (node.HasElements && node.FirstNode.NodeType == SgmlNodeType.ProcessingInstruction)
							node.Nodes.Pop();
						else
							element.Move(0);
					}
				}
				else
				{
					// Found below document level, the declaration is added first in the root
					// unless the root already starts with a processing instruction. The root must
					// have a first node.
					SElement root = node.Root;
					if (root.FirstNode.NodeType == SgmlNodeType.ProcessingInstruction)
						node.Nodes.Pop();
					else
						root.AddFirst(element);
				}
			}
			return node;
		}
	}
}
