using System;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// The exception that is thrown when a DTD cannot be read.
    /// </summary>
    public class DtdException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DtdException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public DtdException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DtdException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="context">The place in the DTD where the error occurred.</param>
        public DtdException(String message, String context)
            : base(message)
        {
            this.Context = context;
        }

        /// <summary>
        /// Gets the place in the DTD where the error occurred.
        /// </summary>
        public String Context { get; private set; }
    }
}
