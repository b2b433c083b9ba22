using System;
using System.Text;
using Engine.Dtd.Schema;

namespace Engine.Dtd
{
    /// <summary>
    /// Reads the characters and the tokens of the current entity of a DTD.
    /// </summary>
    sealed class EntityReader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityReader"/> class.
        /// </summary>
        /// <param name="entity">The outermost entity to read.</param>
        public EntityReader(Entity entity)
        {
            Guard.ArgumentNotNull(entity, "entity");

            this.Entity = entity;
        }

        /// <summary>
        /// Gets or sets the entity being read.
        /// </summary>
        internal Entity Entity { get; set; }

        /// <summary>
        /// Gets a value indicating whether the outermost entity has been read to its end.
        /// </summary>
        public Boolean EndOfFile { get; internal set; }

        /// <summary>
        /// Gets the character at the current position.
        /// </summary>
        public Char CurrentChar
        {
            get { return this.Entity.CurrentChar; }
        }

        /// <summary>
        /// Moves to the next character of the current entity.
        /// </summary>
        /// <returns>The new current character or <see cref="DtdReader.EndOfFile"/> at the end of the entity.</returns>
        public Char ReadChar()
        {
            Int32 ch = this.Entity.Reader.Read();
            Char current = ch < 0 ? DtdReader.EndOfFile : (Char)ch;

            if(this.Entity.CurrentChar == '\n')
            {
                this.Entity.LineNumber++;
                this.Entity.LinePosition = 1;
            }
            else
                this.Entity.LinePosition++;

            this.Entity.CurrentChar = current;
            return current;
        }

        /// <summary>
        /// Returns the character after the current one without moving.
        /// </summary>
        public Char PeekChar()
        {
            Int32 ch = this.Entity.Reader.Peek();
            return ch < 0 ? DtdReader.EndOfFile : (Char)ch;
        }

        /// <summary>
        /// Moves past the white space starting at the current character.
        /// </summary>
        /// <returns>The first character that is not white space.</returns>
        public Char SkipWhitespace()
        {
            Char ch = this.CurrentChar;
            while(ch != DtdReader.EndOfFile && Char.IsWhiteSpace(ch))
                ch = this.ReadChar();
            return ch;
        }

        /// <summary>
        /// Reads a name starting at the current character.
        /// </summary>
        /// <exception cref="DtdException">The current character does not start a name.</exception>
        public String ReadNameToken()
        {
            return this.ReadName(false);
        }

        /// <summary>
        /// Reads a name which may have a prefix ('xml:lang') starting at the current character.
        /// </summary>
        /// <exception cref="DtdException">The current character does not start a name.</exception>
        public String ReadPrefixNameToken()
        {
            return this.ReadName(true);
        }

        private String ReadName(Boolean prefix)
        {
            StringBuilder builder = new StringBuilder();
            Char ch = this.CurrentChar;
            while(Char.IsLetterOrDigit(ch) || ch == '.' || ch == '-' || ch == '_' || (prefix && ch == ':'))
            {
                builder.Append(ch);
                ch = this.ReadChar();
            }

            if(builder.Length == 0)
                throw new DtdException(String.Format("Expecting a name but found '{0}'.", ch), this.Context());

            return builder.ToString();
        }

        /// <summary>
        /// Reads a token up to white space or a delimiter. The token is empty only before a parameter entity reference.
        /// </summary>
        /// <exception cref="DtdException">The current character is a delimiter.</exception>
        public String ReadToken()
        {
            StringBuilder builder = new StringBuilder();
            Char ch = this.CurrentChar;
            while(ch != DtdReader.EndOfFile && !Char.IsWhiteSpace(ch) && "()|,&;>%\"'".IndexOf(ch) < 0)
            {
                builder.Append(ch);
                ch = this.ReadChar();
            }

            if(builder.Length == 0 && ch != DtdReader.EntityReference)
                throw new DtdException(String.Format("Expecting a token but found '{0}'.", ch), this.Context());

            return builder.ToString();
        }

        /// <summary>
        /// Reads the text after the current character up to the specified quote and moves past the quote.
        /// </summary>
        /// <param name="quote">The character that ends the literal.</param>
        /// <returns>The text between the current character and the quote.</returns>
        /// <exception cref="DtdException">The entity ends before the quote.</exception>
        public String ReadLiteral(Char quote)
        {
            StringBuilder builder = new StringBuilder();
            Char ch = this.ReadChar();
            while(ch != quote)
            {
                if(ch == DtdReader.EndOfFile)
                    throw new DtdException("Unexpected end of file in a literal.", this.Context());
                builder.Append(ch);
                ch = this.ReadChar();
            }
            this.ReadChar();
            return builder.ToString();
        }

        /// <summary>
        /// Reads the text after the current character up to the specified terminator and moves past the terminator.
        /// </summary>
        /// <param name="description">The name of the construct being read, for the error message.</param>
        /// <param name="terminator">The string that ends the text.</param>
        /// <returns>The text between the current character and the terminator.</returns>
        /// <exception cref="DtdException">The entity ends before the terminator.</exception>
        public String ReadToEnd(String description, String terminator)
        {
            StringBuilder builder = new StringBuilder();
            while(true)
            {
                Char ch = this.ReadChar();
                if(ch == DtdReader.EndOfFile)
                    throw new DtdException(String.Format("Unexpected end of file while reading {0}. Expecting '{1}'.", description, terminator), this.Context());

                builder.Append(ch);
                if(builder.Length >= terminator.Length && builder.ToString(builder.Length - terminator.Length, terminator.Length) == terminator)
                {
                    this.ReadChar();
                    return builder.ToString(0, builder.Length - terminator.Length);
                }
            }
        }

        /// <summary>
        /// Reads the rest of the current entity that has not been read yet.
        /// </summary>
        public String ReadToEnd()
        {
            String text = this.Entity.Reader.ReadToEnd();
            this.Entity.CurrentChar = DtdReader.EndOfFile;
            return text;
        }

        /// <summary>
        /// Describes the current position in the entities being read.
        /// </summary>
        /// <returns>A text like "Ln 12 Col 5 in 'file:///loose.dtd'".</returns>
        public String Context()
        {
            StringBuilder builder = new StringBuilder();
            for(Entity entity = this.Entity; entity != null; entity = entity.Parent)
            {
                if(builder.Length > 0)
                    builder.Append(", ");
                builder.AppendFormat("Ln {0} Col {1} in '{2}'", entity.LineNumber, entity.LinePosition, entity.Name);
            }
            return builder.ToString();
        }
    }
}
