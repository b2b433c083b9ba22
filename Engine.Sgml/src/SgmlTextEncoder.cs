using System.IO;
using System.Diagnostics;

namespace Engine.Sgml
{
	/// <summary>
	/// Contains the methods and properties needed to encode a SGML-document text.
	/// </summary>
	internal static class SgmlTextEncoder
	{
		/// <summary>
		/// Converts an attribute value by converting characters into character data.
		/// </summary>
		/// <param name="value">The string to encode.</param>
		/// <param name="writer">The System.IO.TextWriter stream to contain the result of encoding.</param>
		public static void EncodeAttributeValue(string value, TextWriter writer)
		{
			Debug.Assert(value != null);
			Debug.Assert(writer != null);

			// Only the double quote is escaped, so the value must be written inside double quotes.
			// Ampersands and angle brackets pass through.
			foreach (char ch in value)
			{
				switch (ch)
				{
					case '"': writer.Write("&quot;"); break;
					default: writer.Write(ch); break;
				}
			}
		}

		/// <summary>
		/// Converts a character into a character data.
		/// </summary>
		/// <param name="ch">The character to encode.</param>
		/// <param name="writer">The System.IO.TextWriter stream to contain the result of encoding.</param>
		public static void EncodeChar(char ch, TextWriter writer)
		{
			Debug.Assert(writer != null);

			// Escapes the characters that would start markup or a reference in text. Quotes pass
			// through.
			switch (ch)
			{
				case '<': writer.Write("&lt;"); break;
				case '>': writer.Write("&gt;"); break;
				case '&': writer.Write("&amp;"); break;
				default: writer.Write(ch); break;
			}
		}
	}
}
