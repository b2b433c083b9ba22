namespace Engine.Sgml
{
	/// <summary>
	/// Provides a collection of character constants.
	/// </summary>
	internal static class Characters
	{
		// Whitesapce
		public const char Null = '\0';
		/// <summary>
		/// Null, LineFeed, CarriageReturn and HorizontalTab are grouped as whitespace, separately
		/// from the space character.
		/// </summary>
		public const char LineFeed = '\n';
		public const char CarriageReturn = '\r';
		public const char HorizontalTab = '\t';

		// Whitespace indicator
		public const char Whitespace = ' ';

		// Eleemnt markup
		public const char Ampersand = '&';
		/// <summary>
		/// FractionSlash and ClosingTagMarkup are both '/', so comparisons against either match the
		/// same character.
		/// </summary>
		public const char FractionSlash = '/';
		public const char StartTagMarkup = '<';
		public const char EndNamePrefix = ':';
		public const char ClosingTagMarkup = '/';
		public const char EndTagMarkup = '>';

		// Attribute markup
		public const char EqualsChar = '=';
		public const char QuotationMark = '"';
		public const char Apostrophe = '\'';
		/// <summary>
		/// Attribute values are quoted with '"' by default, but Apostrophe is also defined.
		/// </summary>
		public const char AttributeQuotationMark = QuotationMark;

		// Entities.
		public const char StartEntityReference = Ampersand;
		/// <summary>
		/// An entity reference runs from '&amp;' to ';'; '#' directly after '&amp;' marks a
		/// character reference.
		/// </summary>
		public const char EndEntityReference = ';';
		public const char StartCharacterReference = '#';

		// Comments
		public const char EnDash = '-';
		/// <summary>
		/// Comments are delimited by '-' characters.
		/// </summary>
		public const char CommentMarkup = EnDash;

		// Processing instructions.
		public const char ProcessingInstructionMark = '?';

		// Declarations.
		public const char ExclamationPoint = '!';
		public const char RightBracket = ']';
		public const char LeftBracket = '[';

		// When the end of the document is read, ReadChar() returns Characters.EndOfFile.
		public const char EndOfFile = (char)0xffff;
	}
}
