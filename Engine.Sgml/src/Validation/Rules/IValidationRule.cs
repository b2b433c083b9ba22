using Engine.Sgml.Merging;

namespace Engine.Sgml.Validation.Rules
{
	internal interface IValidationRule
	{
		/// <summary>
		/// Returns the name of the element protected by this rule or None if no element is associated
		/// with the rule.
		/// </summary>
		SName Name { get; }

		/// <summary>
		/// Every rule is checked with an element against an ancestor, apart from IsEmpty and
		/// CanClose.
		/// </summary>
		bool Ignore(SElement element, SElement ancestor);
		bool IsEmpty(SElement element);
		bool CanClose(SElement element, SElement endElement);
		bool CanContain(SElement element, SElement ancestor);
		/// <summary>
		/// CanSurround asks whether a block may be surrounded; Surround performs it and reports the
		/// outcome as a bool.
		/// </summary>
		bool CanSurround(InconsistentBlock block, SElement ancestor);
		bool Surround(InconsistentBlock block, SElement ancestor);
	}

}
