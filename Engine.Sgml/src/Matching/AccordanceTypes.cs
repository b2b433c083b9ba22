namespace Engine.Sgml.Matching
{
	/// <summary>
	/// Inconsistent is the first member, so it is the default value of an uninitialized
	/// AccordanceTypes.
	/// </summary>
	internal enum AccordanceTypes
	{
		/// <summary>
		/// Indicates that part of the specified pattern are identefiable within the parent element.
		/// </summary>
		Inconsistent,

		/// <summary>
		/// Indicates that the specified pattern contains elements that are identifiable within
		/// the parent element.
		/// </summary>
		Partial,

		/// <summary>
		/// Indicates that the specified pattern contains elements that are identifiable within
		/// the parent element.
		/// </summary>
		Full,

		/// <summary>
		/// Indicates that the pattern captured no content and does not require any.
		/// </summary>
		Empty
	}
}
