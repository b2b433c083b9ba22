/*
 * Reads a DOCTYPE declaration into a new node pushed onto the parent's node list. It checks the
 * keyword, then takes the document type name, or the schema's root name when the name is missing.
 * PUBLIC and SYSTEM literals become attributes, and an internal subset is kept as raw text in the
 * node's Value before the closing '>' is consumed. Errors go to the context's trace source, and
 * parsing resumes by skipping to '>' or '<'. When the keyword is not DOCTYPE, the declaration is
 * read as an ordinary element through the AttributeReader.
 */
namespace Engine.Sgml.Parser
{
	using System;
    using System.Diagnostics;
    using System.Text;
    using System.Xml;

    /// <summary>Считывает описание типа документа.</summary>
    internal sealed class DoctypeReader : IElementReader
    {
        /// <summary>
        /// Both collaborators are kept by reference. The builder is cleared before each literal and
        /// after each DOCTYPE read, so it carries nothing between calls.
        /// </summary>
        public DoctypeReader(AttributeReader attributeReader, StringBuilder builder)
        {
            Guard.ArgumentNotNull(attributeReader, "attributeReader");
            Guard.ArgumentNotNull(builder, "builder");

            this.attributeReader = attributeReader;
            this.builder = builder;
        }

        /// <summary>
        /// Returns the pushed node in both branches, so it stays in the parent's node list even
        /// when the keyword was wrong.
        /// </summary>
        public SElement Read(SgmlStreamReader reader, SElement parent, Context context)
        {
            // Настраиваем и добавляем элемент.
            var element = parent.Nodes.Push();
            // The node is reset before any field is set, and its position is taken from the
            // context before the keyword is scanned.
            element.Clear();
            element.Parent = parent;
            element.LineNumber = context.LineNumber;
            element.LinePosition = context.LinePosition;

            var token = context.NameReader.ScanNameToken(reader);
            // Case sensitivity of the keyword test follows SObject.NameComparisonType.
            if (token.Equals("DOCTYPE", SObject.NameComparisonType))
            {
                char current;

                current = reader.SkipWhitespace();

                #region <[ doctypedecl declaration [ ]]>

                // A bare declaration such as '<!DOCTYPE>' sets no name and only gets the empty
                // SYSTEM attribute added further down.
                if (current == '>')
                    reader.ReadChar();
                else
                {
                    // A subset right after the keyword, as in '<!DOCTYPE [ ... ]>', skips the name
                    // and identifier parsing entirely.
                    if (current == '[')
                    {
                        ReadInternalSubset(reader, element, context);
                        current = reader.SkipWhitespace();
                    }
                    else
                    {
                        token = context.NameReader.ReadNameToken(reader); // NAME

                        current = reader.SkipWhitespace();

                        // If the first token is missing or is a keyword, the name comes from the
                        // schema, and the keyword stays in token for the identifier branch. For
                        // '<!DOCTYPE html PUBLIC "-//A//DTD B//EN" "b.dtd">' the name is 'html'
                        // and the next token is 'PUBLIC'.
                        if (string.Equals(token, null) == false
                            && string.Equals(token, "PUBLIC", SObject.NameComparisonType) == false
                            && string.Equals(token, "SYSTEM", SObject.NameComparisonType) == false)
                        {
                            element.Name = token; // Name

                            // Setting token to empty keeps the identifier branch from running when
                            // the name is followed directly by '>' or '['.
                            if (current == '>' || current == '[')
                                token = string.Empty;
                            else
                            {
                                token = context.NameReader.ScanNameToken(reader);

                                current = reader.SkipWhitespace();
                            }
                        }
                        else element.Name = context.EntityResolver.Schema.Name.ToString();

                        // A keyword adds an attribute only when a quoted literal follows it; a
                        // bare PUBLIC or SYSTEM adds nothing here.
                        if (string.Equals(token, "PUBLIC", SObject.NameComparisonType)
                            || string.Equals(token, "SYSTEM", SObject.NameComparisonType))
                        {
                            if (current == '"' || current == '\'')
                            {
                                var attribute = element.Attributes.Push();
                                // The attribute name is upper-cased, so a keyword written as
                                // 'public' is stored as PUBLIC.
                                attribute.Reset(token.ToUpperInvariant());
                                // A system identifier may hold any character, a public one only
                                // the public ID characters.
                                attribute.Value = string.Equals(token, "SYSTEM", SObject.NameComparisonType)
                                    ? ReadLiteral(reader, current, context.EntityResolver)
                                    : ReadDoctypePublicLiteral(reader, current);
                                attribute.NodeType = SgmlNodeType.Attribute;
                                attribute.Parent = element;

                                current = reader.SkipWhitespace();
                            }
                        }

                        // A letter here is a token that is neither a keyword nor a literal. It is
                        // reported and skipped up to a quote, '[', '<' or '>', and the remaining
                        // checks resume from that character.
                        if (Char.IsLetter(current))
                        {
                            // Читаем неожиданный токен до ограничивающего символа.
                            token = reader.ReadToEnd('"', '\'', '[', '<', '>');
                            context.TraceSource.TraceEvent(TraceEventType.Error, 0,
                                "Unexpected token '{0}{1}' in DOCTYPE element. {2}", current, token, reader.Context());

                            if (reader.EndOfStream)
                                context.TraceSource.TraceEvent(TraceEventType.Error, 0, "DOCTYPE starting on {0} was not closed.", element.Context());
                            current = reader.CurrentChar;
                        }

                        // Далее может быть идентификатор системы или ничего.
                        if (current == '"' || current == '\'')
                        {
                            // Any further quoted literal is stored as SYSTEM, with entity
                            // references resolved, as with the second literal after a public
                            // identifier in the example above.
                            var attribute = element.Attributes.Push();
                            attribute.Reset("SYSTEM");

                            // Значение идентификатора системы читается с разрешением ссылок на сущности.
                            attribute.Value = ReadLiteral(reader, current, context.EntityResolver);
                            attribute.NodeType = SgmlNodeType.Attribute;
                            attribute.Parent = element;

                            current = reader.SkipWhitespace();
                        }
                    }

                    // Проверяем на наличие внутреннего подмножества.
                    if (current == '[')
                    {
                        // This handles a subset that follows a name or identifiers, as in
                        // '<!DOCTYPE html SYSTEM "b.dtd" [ ... ]>'.
                        ReadInternalSubset(reader, element, context);
                        // Пропускаем следующие пробелы для одного из символов: '>'
                        current = reader.SkipWhitespace();
                    }

                    // Проверяем на выходной символ.
                    if (current == '>') reader.ReadChar();
                    else // Пытаемся восстановить разбор.
                    {
                        // On recovery only a '>' is consumed; a '<' is left in place for whatever
                        // construct comes next.
                        context.TraceSource.TraceEvent(TraceEventType.Error, 0, "Expecting end of DOCTYPE element, but found '{0}'. {1}", current, reader.Context());
                        reader.SkipToEnd('>', '<');

                        if (reader.EndOfStream)
                            context.TraceSource.TraceEvent(TraceEventType.Error, 0, "DOCTYPE starting on {0} was not closed.", element.Context());

                        if (reader.CurrentChar == '>') reader.ReadChar(); // Пропускаем символ.
                    }
                }

                // Every node returned as DocumentType carries a SYSTEM attribute, with an empty
                // value when no system identifier was read.
                if (element.HasAttributes == false || element.Attributes.Contains("SYSTEM") == false)
                {
                    var attribute = element.Attributes.Push();
                    attribute.Reset("SYSTEM");
                    attribute.Value =  string.Empty;
                    attribute.NodeType = SgmlNodeType.Attribute;
                    attribute.Parent = element;
                }

                #endregion

                element.NodeType = SgmlNodeType.DocumentType;
                this.builder.Clear(); // Очищаем билдер для последующего использования.

                return element;
            }
            else
            {
                // The token is kept as the element name and the attributes are read through the
                // AttributeReader. If the reader does not stop on '>', input is skipped to '>' or
                // '<' and the unclosed element is reported.
                context.TraceSource.TraceEvent(TraceEventType.Error, 0, "Unexpected token '{0}' in DOCTYPE element.", token);
                element.Name = token;
                element.NodeType = SgmlNodeType.Element;

                this.attributeReader.Read(reader, element, context);
                if (reader.CurrentChar != '>')
                {
                    reader.SkipToEnd('>', '<'); // Указываем начало один из символов для выравнивания.
                    context.TraceSource.TraceEvent(TraceEventType.Error, 0,
                        "DOCTYPE element starting on {0} was not closed.", element.Context());
                }

                if (reader.CurrentChar == '>')
                    reader.ReadChar(); // Пропускаем символ.

                return element;
            }
        }

        /// <summary>
        /// Stores everything up to the first ']' as unparsed text in the doctype's Value. The start
        /// line is saved beforehand so that an unclosed subset is reported at the line where it
        /// began, not where the input ended.
        /// </summary>
        private void ReadInternalSubset(SgmlStreamReader reader, SElement doctype, Context context)
        {
            // Сохраняем строку начала подмножества.
            var lineNumber = reader.LineNumber;

            // Сохраняем внутреннее подмножество в значении doctype-элемента.
            doctype.Value = reader.ReadToEnd(']');

            // Проверяем, на незавершенность подмножества.
            if (reader.EndOfStream)
            {
                context.TraceSource.TraceEvent(TraceEventType.Error, 0, "Internal subset of DOCTYPE starting on line {0} was not closed.",
                    lineNumber);
            }

            // Пропускаем символ окончания подмножества.
            if (reader.CurrentChar == ']')
                reader.ReadChar();
        }

        /// <summary>
        /// Collects characters up to the matching quote, but stops at the first character that
        /// XmlConvert.IsPublicIdChar rejects. In that case the quote is not consumed, and the rest
        /// stays in the stream for Read's later checks. For '"-//A//DTD B//EN"' the result is
        /// -//A//DTD B//EN.
        /// </summary>
        private string ReadDoctypePublicLiteral(SgmlStreamReader reader, char quote)
        {
            this.builder.Clear();

            char enterChar = reader.ReadChar(); // Пропускаем символ кавычек.
            while (enterChar != SgmlStreamReader.EndOfStreamChar && enterChar != quote)
            {
                if (XmlConvert.IsPublicIdChar(enterChar))
                    this.builder.Append(enterChar);
                else break; // Что-то пошло не так, прерываем анализ.

                enterChar = reader.ReadChar();
            }

            // Пропускаем закрывающий символ кавычек.
            if (enterChar == quote)
                reader.ReadChar();

            var value = this.builder.ToString();
            this.builder.Clear();

            return value;
        }

        /// <summary>
        /// Any character is accepted, and each '&amp;' hands the reader to the entity resolver,
        /// which writes into the same builder. The last ReadChar runs whether or not a closing
        /// quote was found, including at end of stream.
        /// </summary>
        public string ReadLiteral(SgmlStreamReader reader, char quote, EntityResolver entityResolver)
        {
            this.builder.Clear();

            // Пропускаем открывающий символ кавычек.
            reader.ReadChar();

            // Пропускаем символы пока не достигнем закрывающго символа кавычек.
            while (reader.CurrentChar != SgmlStreamReader.EndOfStreamChar && reader.CurrentChar != quote)
            {
                if (reader.CurrentChar == '&') // Ссылка на сущность.
                {
                    entityResolver.Resolve(reader, this.builder);
                }
                else // Обычный символ.
                {
                    this.builder.Append(reader.CurrentChar);

                    reader.ReadChar();
                }
            }

            // Предполагаем что, закрывающий символ кавычек был в любом случае.
            reader.ReadChar(); // Пропускаем символ кавычек.

            return this.builder.ToString();
        }

        /// <summary>
        /// Used by Read's fallback branch to read attributes of a declaration whose keyword is not
        /// DOCTYPE.
        /// </summary>
        private AttributeReader attributeReader;
        /// <summary>
        /// Shared scratch buffer for both literal readers; each clears it before use, so a returned
        /// value must not rely on its contents.
        /// </summary>
        private StringBuilder builder;
    }
}
