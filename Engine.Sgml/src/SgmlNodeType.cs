namespace Engine.Sgml
{
	/// <summary>
	/// Determines the type of element node being virsited with the Visitor.
	/// </summary>
	public enum SgmlNodeType
	{
		/// <summary>
		/// This node is inaccessible.
		/// </summary>
		None = 0,
		/// <summary>
		/// A document type declaration.
		/// </summary>
		DocumentType = 1,
		/// <summary>
		/// The document node.
		/// </summary>
		Document = 2,
		/// <summary>
		/// A start tag or empty element tag.  The element can contain child elements.
		/// </summary>
		Element = 3,
		/// <summary>
		/// An attribute
		/// </summary>
		Attribute = 4,
		/// <summary>
		/// A white space character.
		/// </summary>
		WhiteSpace = 5,
		/// <summary>
		/// A white space character occurring within a mixed element content that
		/// is allowed to contain PCDATA (#PCDATA).
		/// </summary>
		SignificantWhiteSpace = 6,
		/// <summary>
		/// The text content of a node.
		/// </summary>
		Text = 7,
		/// <summary>
		/// An SGML comment.
		/// </summary>
		Comment = 8,
		/// <summary>
		/// An end tag of an element.  <p/>
		/// A non-XML compliant SGML tag e.g. "&lt;/&gt;".
		/// </summary>
		EndElement = 9,
		/// <summary>
		/// Any literal where the content model is PCDATA except entity references,
		/// element tags, comments or processing instructions.
		/// </summary>
		CData = 10,
		/// <summary>
		/// A CDATA section containing literal ampersands and tags.
		/// </summary>
		CDataSection = 11,
		/// <summary>
		/// A CDATA section containing included or ignored markup.
		/// </summary>
		Condition = 12,
		/// <summary>
		/// ProcessingInstruction has no summary, unlike the other members, and takes the next value
		/// after Condition.
		/// </summary>
		ProcessingInstruction = 13,
	}
}
