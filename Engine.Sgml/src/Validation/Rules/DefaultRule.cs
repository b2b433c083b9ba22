using Engine.Dtd.Schema;
using Engine.Sgml.Configuration;
using Engine.Sgml.Matching;
using Engine.Sgml.Merging;

namespace Engine.Sgml.Validation.Rules
{
    using System.Diagnostics;

    /// <summary>
    /// The default rule.
    /// </summary>
    [DebuggerDisplay("Name = {Name}")]
    class DefaultRule : IValidationRule
    {
        #region identifiers

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ValidatorBehavior settings;
        
        #endregion

        #region construction

        public DefaultRule(ValidatorBehavior settings)
        {
            Guard.ArgumentNotNull(settings, "settings");
            this.settings = settings;
            Name = SName.Empty;
        }
        
        /// <summary>
        /// Derived rules bind themselves to a specific element name; the public constructor leaves
        /// the name empty.
        /// </summary>
        protected DefaultRule(SName name, ValidatorBehavior settings)
            :
            this(settings)
        {
            Guard.ArgumentNotNull(name, "name");
            Name = name;
        }

        #endregion

        #region IValidationRule

        /// <summary>
        /// Gets the name of the element induced by the validator rule.
        /// </summary>
        public SName Name { get; private set; }

        /// <summary>
        /// Determines whether the element has to ignored.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="ancestor">The element's ancestor.</param>
        /// <returns><c>true</c> if the element's content has to be ignored, otherwise <c>false</c>.</returns>
        public virtual bool Ignore(SElement element, SElement ancestor)
        {
            Guard.ArgumentNotNull(element, "element");
            Guard.ArgumentNotNull(ancestor, "ancestor");
            // Undeclared elements are ignored only when the settings ask to remove illegal
            // elements; otherwise nothing is ignored.
            if (settings.RemoveIllegalElements) return !element.DefinedInScheme;
            return false;
        }
        
        /// <summary>
        /// Determines whether the specified element type is empty.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>
        /// <c>true</c> if the specified element type is empty; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEmpty(SElement element)
        {
            Guard.ArgumentNotNull(element, "element");
            return element.ContentModelType() == DContentModelType.Empty;
        }

        /// <summary>
        /// Determines whether the element is closable by another one.
        /// </summary>
        /// <param name="element">The candidate element.</param>
        /// <param name="endElement">The element which induces the ability to close.</param>
        /// <returns>
        /// <c>true</c> if the element is closable.
        /// </returns>
        public virtual bool CanClose(SElement element, SElement endElement)
        {
            Guard.ArgumentNotNull(element, "element");
            Guard.ArgumentNotNull(endElement, "endElement");
            // A matching end element closes the element directly; this check comes first so a
            // match wins even when the end element is declared empty.
            if (ElementMatcher.Match(element, endElement)) return true;
            else if (endElement.ContentModelType() == DContentModelType.Empty) return false;
            else if (element.EndTagOptional()) return true;
            else
            {
                var parent = element.Parent;
                if (parent != null)
                {
                    // Walks up to the root; a match with any ancestor means the end tag belongs
                    // above this element, so the element must be closed first.
                    do
                    {
                        if (ElementMatcher.Match(parent, endElement)) return true;
                        parent = parent.Parent;
                    } while(parent != null);
                }        
                return false; 
            }
        }
        
        /// <summary>
        /// Determines whether the element can be contained by another one.
        /// </summary>
        /// <param name="element">The candidate element.</param>
        /// <param name="ancestor">The ancestor element.</param>
        /// <returns>
        /// <c>true</c> if the element is in the proper context.
        /// </returns>
        public virtual bool CanContain(SElement element, SElement ancestor)
        {
            Guard.ArgumentNotNull(element, "element");
            Guard.ArgumentNotNull(ancestor, "ancestor");
            // An element unknown to the schema is accepted under any ancestor, so only
            // schema-defined elements are ever checked against a content model.
            if (element.DefinedInScheme == false) return true;
            if (ancestor.DefinedInScheme == false)
            {
                // An undeclared ancestor accepts any child only if it is an element or the
                // document itself; every other node type rejects children.
                if (ancestor.NodeType == SgmlNodeType.Element ||
                    ancestor.NodeType == SgmlNodeType.Document) return true;
                return false;
            }
            // Both operands are declared here, so the decision rests on the ancestor's content
            // model listing the element's schema name, or on an inclusion of an ancestor.
            return ancestor.Declaration.ContentModel.Exists(element.DName) || ancestor.Includes(element.DName);
        }

        /// <summary>
        /// Determines whether the block is surroundable by an assumed wrapper.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <param name="ancestor">The parent element.</param>
        /// <returns>
        /// <c>true</c> if the block is surroundable.
        /// </returns>
        public virtual bool CanSurround(InconsistentBlock block, SElement ancestor)
        {
            // The default rule never wraps blocks; derived rules override this together with
            // Surround.
            return false;
        }

        /// <summary>
        /// Surrounds the block with the specified wrapper.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <param name="ancestor">The parent element.</param>
        public virtual bool Surround(InconsistentBlock block, SElement ancestor)
        {
            return false;
        }

        #endregion
    }
}
