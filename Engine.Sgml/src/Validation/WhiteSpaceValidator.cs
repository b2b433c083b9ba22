/*
 * Marks a whitespace node as significant when the parent's declared content model is mixed or
 * text-only, and leaves it unchanged otherwise. The node passed in is always returned.
 */
namespace Engine.Sgml.Validation
{
	using Rules;

    using System.Diagnostics;

    internal sealed class WhiteSpaceValidator : IElementValidator
    {
        public SElement Validate(SElement element, SElement node)
        {
            // Expects the whitespace element to have already been appended as the node's last
            // child.
            Debug.Assert(node.LastNode.NodeType == SgmlNodeType.WhiteSpace);
            Debug.Assert(element.NodeType == SgmlNodeType.WhiteSpace);

            // Пробельные символы в элементах со смешанным или текстовым содержимым
            // считаются значимыми.
            if (node.HasDeclaration && (node.Declaration.ContentModel.Mixed || node.Declaration.ContentModel.TextOnly))
                element.NodeType = SgmlNodeType.SignificantWhiteSpace;

            return node;
        }
    }
}
