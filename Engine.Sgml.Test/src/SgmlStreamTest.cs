/*
 * MSTest tests of SgmlStream that read single characters and blocks, detect a document's encoding
 * from its content, and save and restore read positions with SgmlStream.Memento across small
 * buffers. One further test checks a .NET rule about where large strings are allocated. Each
 * stream test builds its stream over in-memory data, so the tests share no state.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Engine;
using Engine.Dtd.Schema;
using Engine.Sgml.Validation.Rules;

namespace Engine.Sgml.Test {
    [TestClass]
    public class SgmlStreamTest {
        private TestContext testContextInstance;

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext {
            get {
                return testContextInstance;
            }
            set {
                testContextInstance = value;
            }
        }

        [TestMethod]
        public void DetectGenerationOfGCTest() {
            // 100000 chars take 200000 bytes, above the 85000-byte limit of the large object heap,
            // and the runtime reports objects on that heap as generation 2.
            char[] buffer = new char[100000];
            for (int i = 0; i < buffer.Length; i++) buffer[i] = 'a';
            string s = new string(buffer);
            int n = GC.GetGeneration(s);
            Assert.IsTrue(n == 2);
        }


        [TestMethod]
        public void DetectEncodingTest() {
            // The sample file is read from the Document Samples folder of the test project, three
            // levels above the output folder.
            string path = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../Document Samples"));
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(Path.Combine(path, "Detect Encoding Test 0100.xml")));
            // UTF-8 is only the starting encoding; the assertions expect DetectEncoding to replace
            // it with ISO-8859-1 read from the document and to store the result in
            // stream.Encoding.
            SgmlStream stream = new SgmlStream(ms, Encoding.UTF8, SgmlStream.BufferSize);
            ValidationRuleCollection rules = new ValidationRuleCollection(new DNameCollection());
            rules.Add(ValidationRuleCollection.EmptyRule);
            // DetectEncoding needs a parser context built from validator settings, a schema and a
            // trace source, plus a node, here a processing instruction named ".".
            Engine.Sgml.Parser.Context context = new Engine.Sgml.Parser.Context(new Engine.Sgml.Configuration.ValidatorBehavior(), SgmlDocument.LoadSchemaFromManifest(), new TraceSource("TEST"));
            Encoding encoding = stream.DetectEncoding(context, new SElement(".", SgmlNodeType.ProcessingInstruction));
            Assert.AreEqual(encoding.BodyName, "iso-8859-1");
            Assert.AreEqual(stream.Encoding, encoding);
        }

        [TestMethod]
        public void ReadBlockAtEndOfStream() {
            SgmlStream stream = new SgmlStream(new MemoryStream(Encoding.UTF8.GetBytes("ab")), Encoding.UTF8, SgmlStream.BufferSize);
            char[] buffer = new char[4];
            // Only two characters are available, so a request for four returns 2.
            Assert.AreEqual(2, stream.Read(buffer, 0, 4));
            // A TextReader gives 0 at the end of its text.
            Assert.AreEqual(0, stream.Read(buffer, 0, 4));
        }

        [TestMethod]
        public void CreateMementoTest() {
            Stream stm = new MemoryStream(100);
            byte data = 1;
            // Writes 98 bytes with values 1 to 98; each is below 128, so UTF-8 decodes every byte
            // to the character of the same value.
            for (int i = 97; i >= 0; i--) {
                stm.WriteByte(data);
                data++;
            }
            stm.Position = 0;
            Encoding enc = Encoding.UTF8;
            // A 10-character buffer makes the reads below cross buffer reloads.
            SgmlStream stream = new SgmlStream(stm, enc, 10);
            // This memento is taken and restored before anything has been read, so restoring
            // leaves the stream at its start.
            SgmlStream.Memento memento = new SgmlStream.Memento(stream);
            memento.Restore();
            StringBuilder sb = new StringBuilder();
            // Read returns an int code, so Append writes its decimal value: the first five reads
            // give "12345".
            for (int i = 4; i >= 0; i--) sb.Append(stream.Read());    // first read, now buffer loaded

            String s = sb.ToString();
            memento = new SgmlStream.Memento(stream);
            for (int i = 5; i >= 0; i--) stream.Read();

            // The six reads after the memento consumed 6 to 11; restoring rewinds to 6, so the
            // next five reads give "678910".
            memento.Restore();
            sb.Clear();
            for (int i = 4; i >= 0; i--) sb.Append(stream.Read());

            String s1 = sb.ToString();
            Assert.AreEqual(s + s1, "12345678910");

            // Rewinding the MemoryStream and building a new SgmlStream starts over, so here the
            // memento is taken right after the first full buffer of ten.
            stm.Position = 0;   // second variant poser buffer load
            stream = new SgmlStream(stm, enc, 10);
            sb.Clear();
            for (int i = 9; i >= 0; i--) sb.Append(stream.Read());

            s = sb.ToString();
            memento = new SgmlStream.Memento(stream);
            for (int i = 5; i >= 0; i--) stream.Read();

            sb.Clear();
            memento.Restore();
            // Restoring after six reads into the second buffer returns to 11, so the reads give 11
            // to 15.
            for (int i = 4; i >= 0; i--) sb.Append(stream.Read());

            s1 = sb.ToString();
            Assert.AreEqual("123456789101112131415", s + s1);

            sb.Clear();
            for (int i = 4; i >= 0; i--) sb.Append(stream.Read());
            s = sb.ToString();
            memento = new SgmlStream.Memento(stream);   // second memento, after load next buffer.
            // Eighty reads from value 21 pass the last of the 98 bytes and cross several buffer
            // loads before the restore back to 21.
            for (int i = 79; i >= 0; i--) stream.Read();

            sb.Clear();
            memento.Restore();
            for (int i = 4; i >= 0; i--) sb.Append(stream.Read());

            s1 = sb.ToString();
            Assert.AreEqual("16171819202122232425", s + s1);
            // The 66 reads consume 26 to 91, so the next four give 92 to 95.
            for (int i = 65; i >= 0; i--) stream.Read();

            sb.Clear();
            for (int i = 3; i >= 0; i--) sb.Append(stream.Read());

            memento = new SgmlStream.Memento(stream);
            s = sb.ToString();
            for (int i = 2; i >= 0; i--) stream.Read();

            memento.Restore();
            sb.Clear();
            // The last three values 96 to 98 are read, rewound and read again.
            for (int i = 2; i >= 0; i--) sb.Append(stream.Read());

            s1 = sb.ToString();
            Assert.AreEqual("92939495969798", s + s1);

            memento = new SgmlStream.Memento(stream);
            // Here the memento is taken and restored with every byte already read.
            memento.Restore(); // end of the stream?            
        }
    }
}
