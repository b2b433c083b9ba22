using System.IO;

namespace Engine.Sgml {

	/// <summary>
	/// Represents a writer that writes an SGML text stream with indentation: each element starts on
	/// its own line, indented by its depth. Elements that hold text are written inline, so their
	/// text is kept as it is.
	/// </summary>
	internal class SgmlTextFormatWriter : SgmlTextWriter {

		/// <summary>
		/// The characters written once per level of depth.
		/// </summary>
		private const string IndentChars = "  ";

		/// <summary>
		/// The depth of the nodes being written.
		/// </summary>
		private int depth;

		/// <summary>
		/// Determines whether the nodes being written are inside an element that holds text.
		/// </summary>
		private bool inline;

		/// <summary>
		/// Initializes a new instance of the SgmlTextFormatWriter class.
		/// </summary>
		public SgmlTextFormatWriter()
			: base() {
		}

		/// <summary>
		/// Initializes a new instance of the SgmlTextFormatWriter class.
		/// </summary>
		/// <param name="writer">The writer to write to.</param>
		public SgmlTextFormatWriter(TextWriter writer)
			: base(writer) {
		}

		public override void WriteDoctype(SElement doctype) {
			WriteTopLevelIndent(doctype);
			base.WriteDoctype(doctype);
		}

		public override void WriteElement(SElement element) {
			WriteTopLevelIndent(element);
			WriteStartElement(element);

			if (element.HasElements) {
				bool wasInline = inline;
				if (!inline)
					inline = HasText(element);

				depth++;
				foreach (SElement node in element.Nodes) {
					// In element content every node that writes anything starts a new line.
					if (!inline && IsWritten(node))
						WriteIndent();
					WriteInternal(node);
				}
				depth--;

				if (!inline)
					WriteIndent();
				inline = wasInline;

				WriteEndElement(element.Name);
			}
		}

		/// <summary>
		/// Whitespace outside text is replaced by the indentation.
		/// </summary>
		public override void WriteWhiteSpace(string value) {
			if (inline)
				base.WriteWhiteSpace(value);
		}

		/// <summary>
		/// Top-level nodes have no parent loop to start their line, so a doctype or element after
		/// another node starts one itself.
		/// </summary>
		private void WriteTopLevelIndent(SElement node) {
			if (depth == 0 && node.PreviousNode != null)
				WriteIndent();
		}

		private void WriteIndent() {
			writer.WriteLine();
			for (int i = 0; i < depth; i++)
				writer.Write(IndentChars);
		}

		/// <summary>
		/// Determines whether the element holds text, whose surrounding whitespace matters.
		/// </summary>
		private static bool HasText(SElement element) {
			foreach (SElement node in element.Nodes) {
				switch (node.NodeType) {
					case SgmlNodeType.Text:
					case SgmlNodeType.CData:
					case SgmlNodeType.CDataSection:
					case SgmlNodeType.Condition:
					case SgmlNodeType.SignificantWhiteSpace:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Whitespace, end tags and untyped nodes produce no output in element content.
		/// </summary>
		private static bool IsWritten(SElement node) {
			switch (node.NodeType) {
				case SgmlNodeType.WhiteSpace:
				case SgmlNodeType.EndElement:
				case SgmlNodeType.None:
					return false;
			}
			return true;
		}

	}

}
