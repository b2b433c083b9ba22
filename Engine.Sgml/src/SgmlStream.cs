namespace Engine.Sgml
{
	using Parser;

	using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime;
    using System.Text;

    using Decoding;

    /// <summary>Буферизированный читатель символов SGML-документа.</summary>
    internal class SgmlStream : TextReader
    {
        /// <summary>Задает размер блока, который считывается за одну операцию.</summary>
        public const int BufferSize = 16384;

        /// <summary>Задает символ, который указывает на конец потока.</summary>
        public const int EndOfFile = -1;
        /// <summary>Возвращает кодировку, используемую в тексте.</summary>
        public Encoding Encoding { get; private set; }

        /// <summary>
        /// Reads the first 4 bytes for a byte order mark. Without one, it decodes the whole first
        /// block with the current encoding and looks for an XML declaration or META tag in it. It
        /// then rebuilds the decoder and decodes the same bytes again from the start.
        /// </summary>
        internal Encoding DetectEncoding(Context context, SElement root)
        {
            Debug.Assert(context != null);
            Debug.Assert(context.Readers.Count > 0);

            // Читаем 4 байта, которые используются для
            // обнаружения кодировки SGML-документа.
            readBytesCount = stream.Read(byteBuffer, 0, 4);

            // Устанавливаем позицию для буфера байтов.
            // Необходимо пропустить байты с порядковыми метками.
            var bufferPosition = 0;

            // Обнаруживаем кодировку по порядковой метке.
            Encoding markEncoding;
            decoder = Detector.DetectDecoderFromByteOrderMarks(byteBuffer, ref bufferPosition, readBytesCount, out markEncoding);
            // No byte order mark was found: bufferPosition is still 0, and the 4 bytes already
            // read stay at the head of byteBuffer.
            if (decoder == null)
            {
                // Используем текущую кодировку потока.
                decoder = Encoding.GetDecoder();

                // Продолжаем заполнять байфер байтов.
                readBytesCount += stream.Read(byteBuffer, readBytesCount, byteBuffer.Length - readBytesCount);

                // Декодируем буфер с учетом позиции.
                DecodeBlock(ref position, ref readCharsCount, readBytesCount, bufferPosition);

                // Создаем поток для чтения прологов SGML-документов,
                // так чтобы они не испортили текущее состояние потока
                // поскольку логика действует над этим же декодером.
                var readBytesCountBackup = readBytesCount;

                // The prolog scan reads through this same object, so the real stream is swapped
                // for a MemoryStream over byteBuffer. A scan that runs past the buffered block
                // then reads the same bytes rather than consuming the source.
                var streamBackup = this.stream;
                this.stream = new MemoryStream(byteBuffer);

                var reader = new SgmlStreamReader(this);

                // Отключаем трассировку.
                var sourceLevelBackup = context.TraceSource.Switch.Level;
                // The prolog is read again by the real parse, so any errors from this trial pass
                // would be reported twice.
                context.TraceSource.Switch.Level = SourceLevels.Off;

                // Обнрауживаем кодировку в XML-обьявлении.
                var declarationEncoding = Detector.DetectEncodingFromXmlDeclaration(reader, root, context);
                if (declarationEncoding == null) // Если XML-декларация отсутствует, то ищем тег <META> c описание кодировки.
                    declarationEncoding = Detector.DetectEncodingFromMetaTag(reader, root, context);

                // Изменяем кодировку потока если ее обнаружили в прологе.
                if (declarationEncoding != null) Encoding = declarationEncoding;

                // Создаем декодер с новой кодировкой.
                decoder = Encoding.GetDecoder();

                // Восстанавливаем установки трассировки.
                context.TraceSource.Switch.Level = sourceLevelBackup;

                // Закрываем поток.
                this.stream.Close();

                /////////////////////////////////////////
                // Воссоздаем обьекты
                this.stream = streamBackup;
                // The trial read overwrote readBytesCount and the positions; they are reset so the
                // first block is decoded afresh with the detected encoding.
                this.readBytesCount = readBytesCountBackup;
                // position must equal readCharsCount before DecodeBlock, because of its assertion.
                this.position = bufferPosition = this.readCharsCount = 0;

                // Декодируем данные уже с обнруженной кодировкой.
                DecodeBlock(ref this.position, ref this.readCharsCount, this.readBytesCount, bufferPosition);
            }
            else // Кодировка определена по порядковой маркеру или по байтам '<'.
            {
                Encoding = markEncoding;
                DecodeBlock(ref position, ref readCharsCount, readBytesCount, bufferPosition); // Декодируем прочитанные данные.
            }

            return Encoding;
        }

        public SgmlStream(Stream stream, Encoding encoding, int bufferSize = BufferSize)
        {
            Debug.Assert(stream != null);
            Debug.Assert(stream.CanRead);

            Guard.ArgumentNotNull(stream, "stream");
            Guard.ArgumentNotNull(encoding, "encoding");

            // DetectEncoding reads 4 bytes into byteBuffer at offset 0, so a smaller buffer cannot
            // hold the byte order mark probe.
            if (bufferSize < 4)
                throw new ArgumentException("The buffer size must be great than 4.");

            this.Encoding = encoding;
            this.decoder = this.Encoding.GetDecoder();

            this.stream = stream;
            this.byteBuffer = new byte[bufferSize];
            this.charBuffer = new char[bufferSize];
        }

        /// <summary>
        /// Replaces the whole char buffer with the decoded bytes from byteBufferPosition up to
        /// readBytesCount. It may only run once every buffered char has been consumed.
        /// </summary>
        private void DecodeBlock(ref int position, ref int readCharsCount, int readBytesCount, int byteBufferPosition)
        {
            Debug.Assert(position == readCharsCount);

            position = readCharsCount = 0;

            var count = this.decoder.GetCharCount(this.byteBuffer, byteBufferPosition, readBytesCount - byteBufferPosition);
            // Decoded char count can exceed the byte count in rare cases, so the char buffer grows
            // on demand; it never shrinks.
            if (this.charBuffer.Length < count) this.charBuffer = new Char[count];

            readCharsCount = this.decoder.GetChars(this.byteBuffer, byteBufferPosition, readBytesCount - byteBufferPosition, this.charBuffer, position);
        }

        public override int Peek()
        {
            if (position < readCharsCount) // Если в буфере есть символы не считанные символы, то возвращаем их.
                return charBuffer[position]; // Просматриваем символ не перемещая позицию считывателя.
            else // реализуем упреждающие чтение символов.
            {
                if (ReadAndDecodeNextBlock() == 0) return EndOfFile; // Поток закончился.
                else return charBuffer[position];
            }
        }

        public override int Read()
        {
            if (position < readCharsCount) // Если в буфере есть символы не считанные символы, то возвращаем их.
                return charBuffer[position++]; // Считываем очередной символ, захватывая позицию.
            else // Буфер пуст.
            {
                // Считываем очередной блок с декодированием.
                if (ReadAndDecodeNextBlock() == 0) return EndOfFile; // Поток закончился.
                else return charBuffer[position++];
            }
        }

        /// <summary>
        /// Returns at most the chars left in the current block, never spanning two blocks. At end
        /// of stream it returns 0.
        /// </summary>
        public override int Read(char[] buffer, int start, int length)
        {
            if (position == readCharsCount && ReadAndDecodeNextBlock() == 0) return 0; // Поток закончился.

            if (position < readCharsCount) // Если в буфере символы есть, то возвращаем их.
            {
                length = Math.Min(readCharsCount - position, length);

                Array.Copy(this.charBuffer, position, buffer, start, length); // Копируем символы.
                position += length; // Изменяем позицию.
                return length; // Возвращаем количество скопированных символов.
            }
            else return 0; // Непрочитанных символов не существует.
        }

        /// <summary>
        /// Returns the number of bytes read, not chars; callers only test it against 0. A block that
        /// holds only part of a character is followed by the next one.
        /// </summary>
        private int ReadAndDecodeNextBlock()
        {
            // Считываем очередной блок и декодируем его.
            do
            {
                readBytesCount = stream.Read(byteBuffer, 0, byteBuffer.Length);
                if (readBytesCount == 0) return 0; // Блоки закончились.

                DecodeBlock(ref position, ref readCharsCount, readBytesCount, 0);
            }
            while (readCharsCount == 0);
            return readBytesCount;
        }

        public override int ReadBlock(char[] data, int index, int count)
        {
            return Read(data, index, count);
        }

        /// <summary>Читает содержимое кода с текущей позиции до конца.</summary>
        public override string ReadToEnd()
        {
            // Peek fills the buffer when it is exhausted, so the loop below starts with unread
            // chars.
            if (Peek() == EndOfFile) return string.Empty;

            // Предполагаем что объем данных незначительный.
            var builder = new StringBuilder();

            // Читаем блоки до тех пор, пока их есть.
            while (position < readCharsCount)
            {
                builder.Append(this.charBuffer, position, readCharsCount - position);

                position = readCharsCount;
                if (ReadAndDecodeNextBlock() == 0)
                    break;
            }

            return builder.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) // Если обьект удаляется из приложения, то освобождает управляемые ресурсы.
            {
                if (stream != null) stream.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>Поддерживает промежуточные состояния потока, 
        /// с целью отката изменений при диагностике документа.</summary>
        internal struct Memento
        {
            private int position;
            private int streamPosition;
            private SgmlStream stream;

            /// <summary>
            /// Records the byte offset where the current block began plus the char index within it.
            /// For example, with Position 16384 and readBytesCount 16384, it stores block start 0.
            /// Convert.ToInt32 throws for streams past 2 GB.
            /// </summary>
            internal Memento(SgmlStream stream)
            {
                Guard.ArgumentNotNull(stream, "stream");

                this.stream = stream;
                this.streamPosition = Convert.ToInt32(stream.stream.Position) - stream.readBytesCount;
                this.position = stream.position;
            }

            /// <summary>
            /// Re-reads and re-decodes the block from its start, then restores the char index. The
            /// stream must be seekable.
            /// </summary>
            internal void Restore()
            {
                Debug.Assert(stream.stream.CanSeek);

                // Восстанавливаем состояния потока и буфера.
                // Очищаем параметры байфера.
                stream.stream.Position = streamPosition;
                stream.position = stream.readCharsCount = 0;

                // Заполняем байфер с самого начала с прежнего места считывания.
                stream.ReadAndDecodeNextBlock();

                // Восстанавливаем позицию символа.
                stream.position = this.position;
            }
        }

        private Stream stream;
        private byte[] byteBuffer;
        private char[] charBuffer;
        private int readBytesCount;
        private int readCharsCount;
        private int position;
        private Decoder decoder;
    }
}
