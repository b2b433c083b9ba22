/*
 * Reads the attribute list of a start tag from the SGML stream into the parent element's attribute
 * collection. Read loops while CanRead finds the start of another name, skipping characters that
 * cannot begin one and stopping at '>', "/>", '<' or end of stream. For each attribute it takes a
 * slot from the collection and scans the name. It then reads the value as a quoted literal, as an
 * unquoted token, or as nothing when no '=' follows. Entity references in values are resolved into
 * the shared StringBuilder, which is cleared before each value and after each attribute. Read
 * always returns null; its results live on the parent.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;

namespace Engine.Sgml.Parser
{
  internal sealed class AttributeReader : IElementReader
  {
    static char[] emptyValue = new char[0];
    /// <summary>
    /// Supplied by the caller and reused for every value, so its contents only last until the next
    /// attribute.
    /// </summary>
    StringBuilder builder;

    public AttributeReader(StringBuilder builder)
    {
      Guard.ArgumentNotNull(builder, "builder");
      this.builder = builder;
    }

    public SElement Read(SgmlStreamReader reader, SElement parent, Context context)
    {
      while (CanRead(reader, context.TraceSource))
      {
        // Attribute objects are reused from the collection's stack, so the slot is cleared before
        // any field is set.
        SAttribute attribute = parent.Attributes.Push();
        attribute.Clear();

        attribute.LineNumber = reader.LineNumber;
        attribute.LinePosition = reader.LinePosition;

        string name = context.NameReader.ScanPrefixNameToken(reader);

        Debug.Assert(name != null, "Attribute name is null.", reader.Context());

        // The duplicate's slot is popped, but its value is still read so the stream moves past it.
        // With PreserveDuplicateAttributes set, both copies are kept.
        if (!context.Behavior.PreserveDuplicateAttributes && parent.Attributes.Contains(name))
        {
          context.TraceSource.TraceEvent(TraceEventType.Warning, 0, "Ignore duplicate attribute '{0}' {1}.", name, attribute.Context());
          parent.Attributes.Pop();
          ReadAttributeValue(reader, context);
        }
        else
        {
          attribute.Reset(name);
          attribute.Parent = parent;
          attribute.NodeType = SgmlNodeType.Attribute;
          attribute.Value = ReadAttributeValue(reader, context);
          attribute.InitializeDeclaration(context.Schema, context.Behavior.CaseSensitiveTags);
        }
        builder.Clear();
      }
      return null;
    }

    /// <summary>
    /// Returns true with the stream on the first name character. A '/' followed by a name start is
    /// consumed as stray, so "/id=1" reads attribute id. An illegal character is traced as an error
    /// and skipped by the ReadChar at the end of the loop.
    /// </summary>
    bool CanRead(SgmlStreamReader stream, TraceSource trace)
    {
      stream.SkipWhitespace();

      while (true)
      {
        switch (stream.CurrentChar)
        {
          case '/':
            char nextChar = stream.PeekChar();
            if (nextChar == '>')
            {
              return false;
            }
            else if (XmlConvert.IsStartNCNameChar(nextChar))
            {
              stream.ReadChar();
              return true;
            }
            else
            {
              trace.TraceEvent(TraceEventType.Error, 0,
                "The character '{0}', hexadecimal value 0x{1} is illegal at the beginning of an attribute name. Ln {2} Col {3}",
                nextChar, string.Format("{0:X}", Convert.ToInt32(nextChar)), stream.LineNumber, stream.LinePosition);
            }
            break;
          case '<':
          case '>':
          case SgmlStreamReader.EndOfStreamChar:
            return false;

          default:
          if (XmlConvert.IsStartNCNameChar(stream.CurrentChar))
          {
            return true;
          }
          else
          {
            trace.TraceEvent(TraceEventType.Error, 0,
                "The character '{0}', hexadecimal value 0x{1} is illegal at the beginning of an attribute name. Ln {2} Col {3}",
                stream.CurrentChar, string.Format("{0:X}", Convert.ToInt32(stream.CurrentChar)), stream.LineNumber, stream.LinePosition);
          }
          break;
        }
        stream.ReadChar();
      }
    }

    string ReadAttributeValue(SgmlStreamReader reader, Context context)
    {
      reader.SkipWhitespace();
      // Without '=' the attribute is a bare name with an empty value, and the stream is left on
      // the next token.
      if (reader.CurrentChar == '=')
      {
        reader.ReadChar();
        reader.SkipWhitespace();
        switch (reader.CurrentChar)
        {
          // An immediately closing quote gives an empty value here. ReadLiteral is therefore
          // always entered on a character that is not the terminator, which its do-while relies
          // on.
          case '\'':
            reader.ReadChar();
            if (reader.CurrentChar == '\'')
            {
              reader.ReadChar();
              return string.Empty;
            }
            else
            {
              return ReadLiteral(reader, '\'', context);
            }

          case '"':
            reader.ReadChar();
            if (reader.CurrentChar == '"')
            {
              reader.ReadChar();
              return string.Empty;
            }
            else
            {
              return ReadLiteral(reader, '\"', context);
            }

          case '/':
            return ReadAttributeValueWithoutQuotationMark(reader, context);

          // A '>' right after '=' gives an empty value and is left unread for the tag reader.
          case '>':
            return string.Empty;

          default:
            return ReadAttributeValueWithoutQuotationMark(reader, context);
        }
      }
      else
      {
        return string.Empty;
      }
    }

    #region Read value without quatation mark

    /// <summary>
    /// Unquoted values end at white space, '&gt;', "&lt;/" or end of stream; "/&gt;" keeps the '/' in
    /// the value but does not consume it.
    /// </summary>
    string ReadAttributeValueWithoutQuotationMark(SgmlStreamReader stream, Context context)
    {
      builder.Clear();
      do
      {
        switch (stream.CurrentChar)
        {
          case '&':
            context.EntityResolver.Resolve(stream, builder);
            break;

          case ' ':
          case '\t':
          case '\r':
          case '\n':
            return builder.ToString();

          // Example: for a=b/> the value becomes "b/" and the stream stays on '/'. CanRead then
          // sees "/>" and ends the list.
          case '/':
            if (stream.PeekChar() == '>')
            {
              builder.Append(stream.CurrentChar);
              return builder.ToString();
            }
            goto default;

          // "</" starts an end tag and ends the value, while a lone '<' stays part of it.
          case '<':
            if (stream.PeekChar() == '/')
              return builder.ToString();
            goto default;

          case '>':
            return builder.ToString();

          // Inside an unquoted value, '=' is ordinary text.
          case '=':
          default:
            builder.Append(stream.CurrentChar);
            stream.ReadChar();
            break;
        }
      }
      while (stream.CurrentChar != SgmlStreamReader.EndOfStreamChar);

      return builder.ToString();
    }

    #endregion

    #region Read the value quatation with mark

    string ReadLiteral(SgmlStreamReader stream, char terminator, Context context)
    {
      // Line info is stored where the literal starts, so an unclosed literal is reported at its
      // beginning rather than at the end of the stream.
      context.SetLineInfo(stream);

      builder.Clear();

      do
      {
        if (stream.CurrentChar == '&')
        {
          context.EntityResolver.Resolve(stream, builder);
        }
        else
        {
          builder.Append(stream.CurrentChar);
          stream.ReadChar();
        }
      }
      while (!stream.EndOfStream && terminator != stream.CurrentChar);

      // An unclosed literal is traced as an error, and the text read so far is still returned as
      // the value. Otherwise the closing quote is consumed.
      if (stream.EndOfStream)
        context.TraceSource.TraceEvent(TraceEventType.Error, 0, "The value of attribute was not closed. Ln {0} Col {1}",
          context.LineNumber, context.LinePosition);
      else if (stream.CurrentChar == terminator)
        stream.ReadChar();

      return builder.ToString();
    }

    #endregion
  }
}
