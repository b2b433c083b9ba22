/*
 * Supplies a permissive default rule named SName.Empty. It ignores nothing, treats no element as
 * empty, allows any containment and lets an element close only when ElementMatcher matches the end
 * element. CanSurround is always false, and Surround throws NotSupportedException.
 */
namespace Engine.Sgml.Validation.Rules {
  using System;
  using Engine.Sgml.Matching;
  using Engine.Sgml.Merging;

  internal class EmptyRule : IValidationRule {

    public SName Name {
      get { return SName.Empty; }
    }

    public Boolean Ignore(SElement element, SElement ancestor) {
      return false;
    }

    public Boolean IsEmpty(SElement element) {
      return false;
    }

    public Boolean CanClose(SElement element, SElement endElement) {
      if(ElementMatcher.Match(element, endElement))
        return true;
      else return false;
    }

    public Boolean CanContain(SElement element, SElement ancestor) {
      return true;
    }

    public Boolean CanSurround(InconsistentBlock block, SElement ancestor) {
      return false;
    }

    public Boolean Surround(InconsistentBlock block, SElement ancestor) {
      throw new NotSupportedException();
    }
  }

}
