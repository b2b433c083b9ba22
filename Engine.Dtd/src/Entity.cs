using System;
using System.IO;

namespace Engine.Dtd
{
    /// <summary>
    /// Represents a text that the <see cref="EntityReader"/> reads: a DTD, an external entity or the literal of an entity.
    /// </summary>
    sealed class Entity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Entity"/> class for an external text.
        /// </summary>
        /// <param name="name">The name of the entity.</param>
        /// <param name="baseUrl">The URL the relative identifiers of the entity are resolved against.</param>
        /// <param name="reader">The reader of the text.</param>
        public Entity(String name, Uri baseUrl, TextReader reader)
        {
            Guard.ArgumentNotNull(reader, "reader");

            this.Name = name;
            this.BaseUrl = baseUrl;
            this.Reader = reader;
            this.LineNumber = 1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Entity"/> class for the literal of an entity.
        /// </summary>
        /// <param name="name">The name of the entity.</param>
        /// <param name="literal">The literal of the entity.</param>
        public Entity(String name, String literal)
            : this(name, null, new StringReader(literal))
        {
        }

        /// <summary>
        /// Gets the name of the entity.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Gets the URL the relative identifiers of the entity are resolved against.
        /// </summary>
        public Uri BaseUrl { get; private set; }

        /// <summary>
        /// Gets the reader of the text.
        /// </summary>
        internal TextReader Reader { get; private set; }

        /// <summary>
        /// Gets or sets the entity whose text referred to this one.
        /// </summary>
        internal Entity Parent { get; set; }

        /// <summary>
        /// Gets or sets the character at the current position; '\0' before the first one is read.
        /// </summary>
        internal Char CurrentChar { get; set; }

        /// <summary>
        /// Gets or sets the line of the current character.
        /// </summary>
        internal Int32 LineNumber { get; set; }

        /// <summary>
        /// Gets or sets the position of the current character in its line.
        /// </summary>
        internal Int32 LinePosition { get; set; }

        /// <summary>
        /// Closes the reader of the text.
        /// </summary>
        internal void Close()
        {
            this.Reader.Dispose();
        }
    }
}
