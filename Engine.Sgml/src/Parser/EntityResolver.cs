using System;
using System.Text;
using Engine.Dtd.Schema;

namespace Engine.Sgml.Parser
{
    /// <summary>
    /// Expands entity and character references in text and attribute values. A reference that
    /// cannot be resolved is kept as written.
    /// </summary>
    internal sealed class EntityResolver
    {
        NameReader nameReader = new NameReader();

        public EntityResolver(DtdSchema schema)
        {
            Schema = schema;
        }

        /// <summary>
        /// Gets or sets the schema whose general entities are expanded.
        /// </summary>
        public DtdSchema Schema { get; set; }

        /// <summary>
        /// Called with '&amp;' as the current character; appends the replacement text and moves
        /// the reader past the reference. A named reference needs its ';', a character reference
        /// does not.
        /// </summary>
        public void Resolve(SgmlStreamReader reader, StringBuilder builder)
        {
            if (reader.ReadChar() == Characters.StartCharacterReference)
            {
                ResolveCharacterReference(reader, builder);
                return;
            }

            DEntity entity;
            string name = nameReader.ScanNameToken(reader);
            if (name != null && reader.CurrentChar == Characters.EndEntityReference && Schema.TryGetEntity(name, out entity))
            {
                reader.ReadChar();
                // Literals such as HTML's "&#160;" hold references themselves.
                var literalReader = new SgmlStreamReader(new StringReader(new StringBuilder(entity.Literal)));
                literalReader.ReadChar();
                while (!literalReader.EndOfStream)
                {
                    if (literalReader.CurrentChar == Characters.Ampersand)
                        Resolve(literalReader, builder);
                    else
                    {
                        builder.Append(literalReader.CurrentChar);
                        literalReader.ReadChar();
                    }
                }
            }
            else builder.Append(Characters.Ampersand).Append(name);
        }

        /// <summary>
        /// Reads "#n" or "#xh" with an optional ';'. As in the DTD's resolver the value may not pass
        /// 0xFFFF: then the digits read are dropped, '&amp;' and the digit that passed it are
        /// written, and reading goes on from that digit ("&amp;#x06FA99AA" gives "&amp;99AA").
        /// </summary>
        void ResolveCharacterReference(SgmlStreamReader reader, StringBuilder builder)
        {
            char ch = reader.ReadChar();
            string marks = "&#";
            int radix = 10;
            if (ch == 'x' || ch == 'X')
            {
                marks += ch;
                radix = 16;
                ch = reader.ReadChar();
            }

            int n = 0;
            int digits = 0;
            while (true)
            {
                int digit = radix == 16 ? (Uri.IsHexDigit(ch) ? Uri.FromHex(ch) : -1) : (ch >= '0' && ch <= '9' ? ch - '0' : -1);
                if (digit < 0)
                    break;
                n = n * radix + digit;
                if (n > 0xFFFF)
                {
                    builder.Append(Characters.Ampersand).Append(ch);
                    return;
                }
                digits++;
                ch = reader.ReadChar();
            }

            if (digits == 0)
            {
                builder.Append(marks);
                return;
            }
            if (ch == Characters.EndEntityReference)
                reader.ReadChar();
            builder.Append((char)n);
        }
    }
}
