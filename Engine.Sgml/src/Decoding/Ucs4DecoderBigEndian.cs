using System.Text;

namespace Engine.Sgml.Decoding
{
    /// <summary>
    /// Decodes UCS-4 (UTF-32) bytes with the most significant byte first.
    /// </summary>
    sealed class Ucs4DecoderBigEndian : Decoder
    {
        // Keeps the bytes of a character split between two blocks.
        Decoder decoder = new UTF32Encoding(true, false).GetDecoder();

        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            return decoder.GetCharCount(bytes, index, count);
        }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            return decoder.GetChars(bytes, byteIndex, byteCount, chars, charIndex);
        }
    }
}
