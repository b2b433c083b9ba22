using Engine.Dtd;

namespace Engine.Sgml.Validation
{
	/// <summary>
	/// Provides an interface for element declaration rule validation handlers.
	/// </summary>
	internal interface IElementValidator
	{
		/// <summary>
		/// Swaps the target DTD element with a more appropriate DTD element when more
		/// information from the SGML document has been read.
		/// </summary>
		/// <returns>Returns the node swapped in or null if no swapping occurred.</returns>
		///  <param name="element"></param>
		/// <param name="node">The DTD element being swapped in.</param>
		SElement Validate(SElement element, SElement node);
	}
}
