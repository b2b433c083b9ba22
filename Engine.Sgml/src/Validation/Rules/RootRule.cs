using Engine.Sgml.Configuration;
using Engine.Sgml.Matching;

namespace Engine.Sgml.Validation.Rules
{
    /// <summary>
    /// The rule of the document's root element: a second root start tag inside the document is
    /// ignored, and the root closes on its own end tag only.
    /// </summary>
    internal class RootRule : DefaultRule
    {
        public RootRule(SName name, ValidatorBehavior settings)
            : base(name, settings)
        {
        }

        public override bool Ignore(SElement element, SElement ancestor)
        {
            if (base.Ignore(element, ancestor))
                return true;

            return ancestor.NodeType != SgmlNodeType.Document;
        }

        public override bool CanClose(SElement element, SElement endElement)
        {
            return ElementMatcher.Match(element, endElement);
        }
    }
}
