/*
 * Table validation rule that lets an element close when an end element matches it, or when that
 * end element matches its parent.
 */
using Engine.Dtd.Schema;
using Engine.Sgml.Configuration;
using Engine.Sgml.Matching;

namespace Engine.Sgml.Validation.Rules
{
    internal class TableRule : DefaultRule
    {
        public TableRule(SName name, ValidatorBehavior settings)
            : base(name, settings)
        {
        }

        public override bool CanClose(SElement element, SElement endElement)
        {
            if (ElementMatcher.Match(element, endElement))
                return true;

            // The parent match applies only when endElement is an End type, and the null check
            // skips elements that have no parent.
            if (endElement.ElementType == DElementType.End && element.Parent != null && ElementMatcher.Match(element.Parent, endElement))
                return true;

            return false;
        }
    }
}
