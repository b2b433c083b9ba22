/*
 * Serves characters from a StringBuilder through the TextReader interface with a movable cursor.
 * Read returns the character at the cursor and advances it, Peek leaves it in place, and Position
 * rewinds or jumps; the length is checked on each call.
 */
using System;
using System.Text;
using System.IO;

namespace Engine.Sgml.Parser
{
    internal class StringReader : TextReader
    {
        StringBuilder stringBuilder;
        /// <summary>
        /// Index of the next character Read returns; starts at zero.
        /// </summary>
        int position;

        public StringReader(StringBuilder builder)
        {
            Guard.ArgumentNotNull(builder, "builder");
            this.stringBuilder = builder;
        }

        public override int Read()
        {
            if (this.position < this.stringBuilder.Length)
                return this.stringBuilder[this.position++];
            return -1;
        }

        public override int Peek()
        {
            if (this.position < this.stringBuilder.Length)
                return this.stringBuilder[this.position];
            return -1;
        }

        public int Position
        {
            get { return this.position; }
            set
            {
                // Indexes of existing characters and the end position Read reaches are accepted.
                if (value < 0 || stringBuilder.Length < value)
                    throw new ArgumentOutOfRangeException();
                this.position = value;
            }
        }

        public override void Close()
        {
            // This empties the caller's builder too, since it is held by reference.
            this.stringBuilder.Clear();
            base.Close();
        }
    }
}
