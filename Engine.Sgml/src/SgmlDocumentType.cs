namespace Engine.Sgml
{
	/// <summary>
	/// Indicates the type of document that was loaded.
	/// </summary>
	internal enum SgmlDocumentType
	{
		/// <summary>
		/// Indicates the document type could not be determined.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Indicates an SGML HTML formatted document.
		/// </summary>
		Html,

		/// <summary>
		/// Indicates an SGML XML formatted document.
		/// </summary>
		Xml
	}
}
