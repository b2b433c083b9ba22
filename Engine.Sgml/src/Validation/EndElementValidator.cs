using System.Diagnostics;
using Engine.Sgml.Matching;
using Engine.Sgml.Validation.Rules;

namespace Engine.Sgml.Validation
{
    internal sealed class EndElementValidator : IElementValidator
    {
        private ValidationRuleCollection rules;

        public EndElementValidator(ValidationRuleCollection rules)
        {
            Guard.ArgumentNotNull(rules, "rules");

            this.rules = rules;
        }

        /// <summary>
        /// Handles an end tag that has just been pushed as the last child of node. Returns the
        /// element that becomes the new insertion point: a matching open ancestor's parent, or node
        /// unchanged if the end tag is ignored or matches nothing.
        /// </summary>
        public SElement Validate(SElement element, SElement node)
        {
            Debug.Assert(node.HasElements && node.LastNode.NodeType == SgmlNodeType.EndElement && node.LastNode == element);
            // The end tag is only a marker and is always removed from the tree, whatever the
            // outcome.
            node.Nodes.Pop();

            if (rules[element].Ignore(element, node))
                return node;

            // Climbs while the rules allow the current element to be closed by this tag; if an
            // element that can't be closed comes first, the tag is dropped.
            for (SElement current = node; rules[current].CanClose(current, element); current = current.Parent)
            {
                // The top of the tree is reached without a match, and the caller stays at the
                // root.
                if (current.Parent == null)
                    return current;

                if (ElementMatcher.Match(current, element))
                    return current.Parent;
            }

            return node;
        }
    }
}
