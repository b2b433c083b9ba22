using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Engine.Sgml.Parser
{
    /// <summary>
    /// Reads the characters of a document one at a time, keeping the current one and its line
    /// information. Before the first ReadChar there is no current character.
    /// </summary>
    internal sealed class SgmlStreamReader
    {
        /// <summary>
        /// The current character once the input is used up.
        /// </summary>
        public const char EndOfStreamChar = Characters.EndOfFile;

        TextReader reader;
        StringBuilder builder = new StringBuilder();
        char currentChar;
        // Characters given back by Restore, read again before the underlying reader.
        string pending = string.Empty;
        int pendingPosition;

        public SgmlStreamReader(TextReader reader)
        {
            Guard.ArgumentNotNull(reader, "reader");
            this.reader = reader;
            LineNumber = 1;
        }

        public char CurrentChar
        {
            get { return currentChar; }
        }

        public bool EndOfStream
        {
            get { return currentChar == EndOfStreamChar; }
        }

        public int LineNumber { get; private set; }

        public int LinePosition { get; private set; }

        /// <summary>
        /// Moves to the next character and returns it; at the end it returns EndOfStreamChar.
        /// </summary>
        public char ReadChar()
        {
            char next;
            if (pendingPosition < pending.Length)
                next = pending[pendingPosition++];
            else
            {
                int value = reader.Read();
                next = value < 0 ? EndOfStreamChar : (char)value;
            }

            // "\r\n", "\n" and a lone "\r" each end a line.
            if (currentChar == '\n' || (currentChar == '\r' && next != '\n'))
            {
                LineNumber++;
                LinePosition = 1;
            }
            else LinePosition++;

            currentChar = next;
            return next;
        }

        /// <summary>
        /// Returns the character after the current one without moving.
        /// </summary>
        public char PeekChar()
        {
            if (pendingPosition < pending.Length)
                return pending[pendingPosition];
            int value = reader.Peek();
            return value < 0 ? EndOfStreamChar : (char)value;
        }

        /// <summary>
        /// Skips whitespace from the current character on and returns the first other character.
        /// </summary>
        public char SkipWhitespace()
        {
            while (XmlConvert.IsWhitespaceChar(currentChar))
                ReadChar();
            return currentChar;
        }

        /// <summary>
        /// Reads the characters after the current one up to the terminator and returns them; the
        /// last character of the terminator becomes current. At the end of the input it returns
        /// all that was read.
        /// </summary>
        public string ReadToEnd(string terminator)
        {
            builder.Clear();
            while (ReadChar() != EndOfStreamChar)
            {
                builder.Append(currentChar);
                if (EndsWith(builder, terminator))
                {
                    builder.Length -= terminator.Length;
                    break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reads the characters after the current one until one of the stop characters becomes
        /// current and returns them.
        /// </summary>
        public string ReadToEnd(params char[] stopChars)
        {
            builder.Clear();
            while (ReadChar() != EndOfStreamChar && Array.IndexOf(stopChars, currentChar) < 0)
                builder.Append(currentChar);
            return builder.ToString();
        }

        /// <summary>
        /// Moves on until the current character is one of the stop characters or the input ends.
        /// </summary>
        public void SkipToEnd(params char[] stopChars)
        {
            while (currentChar != EndOfStreamChar && Array.IndexOf(stopChars, currentChar) < 0)
                ReadChar();
        }

        /// <summary>
        /// Gives back text already read: its first character becomes current at the given line
        /// information, and the rest is read again before the current character.
        /// </summary>
        internal void Restore(string text, int lineNumber, int linePosition)
        {
            pending = text.Substring(1) + (EndOfStream ? string.Empty : currentChar.ToString()) + pending.Substring(pendingPosition);
            pendingPosition = 0;
            currentChar = text[0];
            LineNumber = lineNumber;
            LinePosition = linePosition;
        }

        /// <summary>
        /// Gets the position of the current character as text for messages.
        /// </summary>
        public string Context()
        {
            return string.Format("Ln {0} Col {1}", LineNumber, LinePosition);
        }

        static bool EndsWith(StringBuilder builder, string value)
        {
            if (builder.Length < value.Length)
                return false;
            for (int i = 1; i <= value.Length; i++)
                if (builder[builder.Length - i] != value[value.Length - i])
                    return false;
            return true;
        }
    }
}
