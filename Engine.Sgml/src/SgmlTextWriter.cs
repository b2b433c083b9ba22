/*
 * Serializes an SGML element tree as markup text into an inner TextWriter, which defaults to a
 * StringWriter whose text ToString returns. WriteDocument walks the document's top-level nodes,
 * and WriteInternal hands each node by its node type to a Write method. WriteElement calls back
 * into WriteInternal for its child nodes, so the output nesting follows the tree. Text and
 * attribute values go through SgmlTextEncoder, while CDATA, comments, whitespace, processing
 * instructions and doctype subsets are written as given. Subclasses can override the virtual
 * methods to change how elements, text, the doctype and raw content are written.
 */
using Engine;
using Engine.Dtd.Schema;
using System;
using System.Diagnostics;
using System.IO;

namespace Engine.Sgml {

	/// <summary>
	/// Represents a writer that writes an text stream in an SGML.
	/// </summary>
	internal class SgmlTextWriter : IDisposable {

		/// <summary>
		/// Represents an inner TextWriter.
		/// </summary>
		protected TextWriter writer;

		/// <summary>
		/// Initializes a new instance of the SgmlTextWriter class.
		/// </summary>
		public SgmlTextWriter()
			: this(new StringWriter()) {
		}

		/// <summary>
		/// Initializes a new instance of the SgmlTextWriter class.
		/// </summary>
		/// <param name="writer"></param>
		public SgmlTextWriter(TextWriter writer) {
			Guard.ArgumentNotNull(writer, "writer");

			this.writer = writer;
		}

		/// <summary>
		/// With the parameterless constructor this returns everything written so far; for another
		/// writer it returns whatever that writer's ToString gives.
		/// </summary>
		public override string ToString() {
			return writer.ToString();
		}

		/// <summary>
		/// Flushes out inner TextWriter's contents.
		/// </summary>
		public void Flush() {
			writer.Flush();
		}

		public void WriteDocument(SElement document) {
			// Only the document's children are written, since the document node itself has no
			// markup; WriteInternal throws if it meets a Document node.
			Debug.Assert(document.NodeType == SgmlNodeType.Document);

			foreach (SElement node in document.Nodes)
				WriteInternal(node);
		}

		public void WriteAttribute(SName name, string value) {
			writer.Write(' ');
			writer.Write(name);
			writer.Write('=');
			writer.Write('"');

			// A null value still produces an empty quoted value, so the output is name="".
			if (value != null)
				SgmlTextEncoder.EncodeAttributeValue(value, writer);

			writer.Write('"');
		}

		public void WriteDataSection(SName name, string data) {
			Guard.ArgumentNotNull(name, "name");
			Guard.ArgumentNotNull(data, "data");

			Debug.Assert(name != null && name != SName.Empty);

			writer.Write('<');
			writer.Write('!');
			writer.Write('[');
			writer.Write(name);
			writer.Write('[');

			// The content goes through the virtual WriteCData, so an override changes both plain
			// CDATA nodes and section bodies; for name CDATA and data x the output is
			// <![CDATA[x]]>.
			WriteCData(data);

			writer.Write(']');
			writer.Write(']');
			writer.Write('>');
		}

		public void WriteConditional(string name, string value) {
			writer.Write('<');
			writer.Write('!');
			writer.Write('[');
			writer.Write(name);
			// A null or blank value leaves only the name, giving <![name]>.
			if (!String.IsNullOrWhiteSpace(value)) {
				writer.Write(' ');
				writer.Write(value);
			}
			writer.Write(']');
			writer.Write('>');
		}

		public void WriteProcessingInstruction(SElement element) {
			writer.Write('<');
			writer.Write('?');

			writer.Write(element.Name.ToString());
			writer.Write(' ');

			writer.Write(element.Value);

			writer.Write('?');
			writer.Write('>');
		}

		public void WriteComment(string value) {
			writer.Write('<');
			writer.Write('!');
			writer.Write('-');
			writer.Write('-');

			WriteCommentValue(value);

			writer.Write('-');
			writer.Write('-');
			writer.Write('>');
		}

		public void WriteStartElement(SElement element) {
			writer.Write('<');
			writer.Write(element.Name.ToString());

			foreach (SAttribute attribute in element.Attributes)
				WriteAttribute(attribute.Name, attribute.Value);

			// There are three cases. An element with child elements leaves its tag open for
			// WriteElement to close. An element whose declared content model is Empty closes
			// itself with />. Any other element gets its end tag at once, so p gives <p></p>.
			if (element.HasElements) {
				writer.Write('>');
			} else if (element.ContentModelType() == DContentModelType.Empty) {
				writer.Write('/');
				writer.Write('>');
			} else {
				writer.Write('>');
				WriteEndElement(element.Name);
			}
		}

		public void WriteEndElement(SName name) {
			writer.Write('<');
			writer.Write('/');
			writer.Write(name.ToString());
			writer.Write('>');
		}

		public virtual void WriteDoctype(SElement doctype) {
			writer.Write('<');
			writer.Write('!');
			writer.Write("DOCTYPE");

			if (doctype.LocalName.Length > 0) {
				writer.Write(' ');
				writer.Write(doctype.LocalName);
			}

			foreach (SAttribute attribute in doctype.Attributes) {
				// The SYSTEM identifier is written only when it was given, with its keyword where no
				// public identifier comes before it. Every other non-blank attribute becomes an
				// uppercase keyword and a quoted value, so "public" with value x gives PUBLIC "x".
				if (String.Equals(attribute.LocalName, "SYSTEM", SObject.NameComparisonType)) {
					if (!String.IsNullOrEmpty(attribute.Value)) {
						if (!doctype.Attributes.Contains("PUBLIC"))
							writer.Write(" SYSTEM");
						writer.Write(' ');
						writer.Write('"');
						writer.Write(attribute.Value);
						writer.Write('"');
					}
				} else if (!String.IsNullOrWhiteSpace(attribute.Value)) {
					writer.Write(' ');
					writer.Write(attribute.LocalName.ToUpper());
					writer.Write(' ');
					writer.Write('"');
					writer.Write(attribute.Value);
					writer.Write('"');
				}
			}

			if (!String.IsNullOrWhiteSpace(doctype.Value)) {
				writer.Write(' ');
				writer.Write('[');
				writer.Write(doctype.Value);
				writer.Write(']');
			}

			writer.Write('>');
		}

		public virtual void WriteElement(SElement element) {
			WriteStartElement(element);

			// The end tag is written here only in the HasElements case, matching the tag that
			// WriteStartElement left open; in the other cases WriteStartElement already closed the
			// element.
			if (element.HasElements) {
				foreach (SElement node in element.Nodes) {
					WriteInternal(node);
				}

				WriteEndElement(element.Name);
			}
		}

		public virtual void WriteText(string text) {
			if (text != null) {
				// SgmlTextEncoder encodes each character one at a time, unlike the whitespace and
				// CDATA methods, which write their strings unchanged.
				for (int i = 0; i < text.Length; i++) {
					SgmlTextEncoder.EncodeChar(text[i], writer);
				}
			}
		}

		public virtual void WriteSignificantWhiteSpace(string whitespace) {
			if (whitespace != null)
				writer.Write(whitespace);
		}

		public virtual void WriteWhiteSpace(string value) {
			if (value != null)
				writer.Write(value);
		}

		protected virtual void WriteCData(string data) {
			if (data != null)
				writer.Write(data);
		}

		protected virtual void WriteCommentValue(string value) {
			if (value != null)
				writer.Write(value);
		}

		protected void WriteInternal(SElement element) {
			// EndElement and None nodes produce no output, because end tags come from
			// WriteElement; an unlisted node type throws.
			switch (element.NodeType) {
				case SgmlNodeType.Attribute:
					WriteAttribute(element.Name, element.Value);
					break;
				case SgmlNodeType.CData:
					WriteCData(element.Value);
					break;
				case SgmlNodeType.CDataSection:
					WriteDataSection(element.Name, element.Value);
					break;
				case SgmlNodeType.Condition:
					WriteConditional(element.LocalName, element.Value);
					break;
				case SgmlNodeType.ProcessingInstruction:
					WriteProcessingInstruction(element);
					break;
				case SgmlNodeType.Comment:
					WriteComment(element.Value);
					break;
				case SgmlNodeType.Document:
					throw new InvalidOperationException();
				case SgmlNodeType.DocumentType:
					WriteDoctype(element);
					break;
				case SgmlNodeType.Element:
					WriteElement(element);
					break;
				case SgmlNodeType.EndElement:
					break;
				case SgmlNodeType.None:
					break;
				case SgmlNodeType.Text:
					WriteText(element.Value);
					break;
				case SgmlNodeType.WhiteSpace:
					WriteWhiteSpace(element.Value);
					break;
				case SgmlNodeType.SignificantWhiteSpace:
					WriteSignificantWhiteSpace(element.Value);
					break;
				default:
					throw new InvalidOperationException("Unknown the node type of an element.");
			}
		}

		public void Dispose() {
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing) {
			// Closing the inner writer also closes a writer that was passed to the constructor;
			// the finalizer leaves it alone, since the writer may belong to the caller.
			if (disposing)
				writer.Close();
		}

		~SgmlTextWriter() {
			Dispose(false);
		}

	}

}
