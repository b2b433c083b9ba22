using System.Diagnostics;
using Engine.Dtd.Schema;

namespace Engine.Sgml.Parser
{
	/// <summary>
	/// Provides methods for reading CDATA node sections.
	/// </summary>
	internal sealed class CDataSectionReader : IElementReader
	{
		#region IElementReader Members

		/// <summary>
		/// Entered after "&lt;![" has been read; a CDATA keyword gives a literal section, any other
		/// name token gives a conditional block.
		/// </summary>
		public SElement Read(SgmlStreamReader reader, SElement parent, Context context)
		{
			reader.SkipWhitespace();

			// Scan for a name token to check for a keyword.
			var token = context.NameReader.ScanNameToken(reader);
			// DName.CData is cast to string so the scanned token is compared as text; this relies
			// on the keyword's case as the name reader returns it.
			if (token == (string)DName.CData)
			{
				// This is a literal CDATA section, not CDATA mixed content.
				if (reader.SkipWhitespace() == Characters.LeftBracket)
					return ReadCDataSection(reader, parent, context, token);
				else
				{
					// A CDATA keyword not followed by '[' is logged and then read again by the
					// CData mixed-content reader, so the input is still consumed.
					context.TraceSource.TraceEvent(TraceEventType.Error, 0, "Expecting CDATA section. {0}.", reader.Context());

					// Process the non-PCDATA CDATA section as mixed content.
					var mixedContentReader = context.Readers[SgmlNodeType.CData];
					return mixedContentReader.Read(reader, parent, context);
				}
			}
			else
				return ReadConditionalBlock(reader, parent, context, token);
		}

		#endregion

		#region Members

		/// <summary>
		/// Reads a node section that was tokenized as literal CDATA.
		/// </summary>
		private static SElement ReadCDataSection(SgmlStreamReader reader, SElement parent, Context context, string name)
		{
			// Push a new CDATA declaration onto the stack.
			SElement node = parent.Nodes.Push();
			// Push may hand back a reused node, so Clear must run before any field is set or
			// values from earlier content would remain.
			node.Clear();
			node.Parent = parent;
			// Position is taken from the context, so the reported line refers to where the section
			// starts rather than where it ends.
			node.LineNumber = context.LineNumber;
			node.LinePosition = context.LinePosition;
			node.Name = name;
			node.NodeType = SgmlNodeType.CDataSection;

			// Assign the element's group.
			if (parent.HasDeclaration && parent.Declaration.ContentModel.Groups.Count > 0)
				node.DName = ((IModelGroupsElement)parent.Declaration.ContentModel.Groups.FirstItem).Name;
			else
				node.DName = DName.CData;

			reader.SkipWhitespace();

			// Read the node section as literal char data.
			node.Value = reader.ReadToEnd("]]>");
			// An unclosed section keeps all text up to end of stream as its value; the node is
			// still returned.
			if (reader.EndOfStream)
				context.TraceSource.TraceEvent(TraceEventType.Error, 0, "CDATA Section starting on {0} was not closed.", node.Context());

			// Discard "]]>".
			reader.ReadChar();

			// The ReadChar call above also runs at end of stream, where it yields
			// Characters.EndOfFile.
			return node;
		}

		/// <summary>
		/// Reads a literal invalid SGML node section.
		/// </summary>
		public SElement ReadConditionalBlock(SgmlStreamReader reader, SElement parent, Context context, string name)
		{
			// Push a new conditional declaration onto the stack.
			SElement node = parent.Nodes.Push();
			// The node is cleared before use for the same reason as in ReadCDataSection.
			node.Clear();
			node.Parent = parent;
			node.LineNumber = context.LineNumber;
			node.LinePosition = context.LinePosition;
			node.Name = name;
			// Unknown section names all get the inclusion node's name, whatever keyword was
			// scanned.
			node.DName = InclusionNode.Instance.Name;
			node.NodeType = SgmlNodeType.Condition;

			// A ']' straight after the name means there is no contents part, so everything up to
			// '>' is skipped and Value keeps its cleared state.
			if (reader.CurrentChar == Characters.RightBracket)
			{
				// "<![Invalid sectiom name]>"
				reader.SkipToEnd(Characters.EndTagMarkup, Characters.StartTagMarkup);
			}
			else
			{
				// "<![Invalid sectiom name [Invalid section contents]]>"
				node.Value = reader.ReadToEnd("]>");
			}

			// Either branch can run to end of stream; the node is logged and returned anyway.
			if (reader.EndOfStream)
				context.TraceSource.TraceEvent(TraceEventType.Error, 0, "Conditional Block starting on {0} was not closed.", node.Context());

			// Consume the last angle bracket.
			if (reader.CurrentChar == Characters.EndTagMarkup)
				reader.ReadChar();

			return node;
		}

		#endregion
	}
}
