/*
 * Tests SgmlDocument on files in the "Document Samples" directory and on short inline strings:
 * loading from Uri, Stream and TextReader, writing with ToString, Save and ToXml, and querying
 * through CreateNavigator, CreateReader, SelectElement and SelectElements. MyTestInitialize runs
 * before every test and fixes the sample and output directories from TestContext.TestDir, so the
 * helpers LoadDocument, ResolveFileUrl and SaveDocument depend on it having run. LoadDocument
 * keeps one SgmlDocument in a field and reloads it for each file. Most sample tests check how many
 * elements an XPath path finds, and several only check that loading and serializing throw nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;

using Engine.Dtd.Schema;

using Microsoft.VisualStudio.TestTools.UnitTesting;

#pragma warning disable 1591

namespace Engine.Sgml.Test
{
    /// <summary>
    ///This is a test class for SgmlDocumentTest and is intended
    ///to contain all SgmlDocumentTest Unit Tests
    ///</summary>
    [TestClass]
    public class SgmlDocumentTest
    {
        ///<summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext { get { return testContextInstance; } set { testContextInstance = value; } }
        /// <summary>
        /// Backing field of TestContext, set by the test framework before MyTestInitialize reads
        /// TestDir from it.
        /// </summary>
        private TestContext testContextInstance;

        /// <summary>
        /// Full path of "Document Samples", from which ResolveFileUrl builds every sample Uri.
        /// </summary>
        private String fileDir;
        /// <summary>
        /// Full path of "Saved Docs", where SaveDocument writes its output files.
        /// </summary>
        private String saveDir;

        /// <summary>
        /// Created on the first LoadDocument call and then reused, so every later LoadDocument call
        /// replaces its content.
        /// </summary>
        private SgmlDocument doc;

        /// <summary>
        /// Runs before each test method, so a missing directory fails every test at its start
        /// rather than partway through.
        /// </summary>
        [TestInitialize]
        public void MyTestInitialize()
        {
            // Get the source directory
            DirectoryInfo solutionDir = Directory.GetParent(TestContext.TestDir).Parent;
            

            // This directory is only checked for existence; nothing here reads from it.
            DirectoryInfo schemeDir = new DirectoryInfo(Path.Combine(solutionDir.FullName, "Scheme Samples"));
            // This local hides the saveDir field of the same name, which is why the field is
            // assigned with "this." below.
            DirectoryInfo saveDir = new DirectoryInfo(Path.Combine(solutionDir.FullName, "Saved Docs"));
            

            // All three directories are siblings two levels above TestDir: Parent of the directory
            // that GetParent returns.
            DirectoryInfo sourceDir = new DirectoryInfo(Path.Combine(solutionDir.FullName, "Document Samples"));

            Assert.IsTrue(schemeDir.Exists);
            
            Assert.IsTrue(sourceDir.Exists);
            Assert.IsTrue(saveDir.Exists);

            this.fileDir = sourceDir.FullName;
            this.saveDir = saveDir.FullName;
        }

        /// <summary>
        /// Loads fileName from fileDir into the shared doc and returns it. A document returned
        /// earlier is the same object, so after LoadDocument("a") then LoadDocument("b") both
        /// references show b.
        /// </summary>
        private SgmlDocument LoadDocument(String fileName)
        {
            Uri uri = ResolveFileUrl(fileName);

            if (doc == null)
                doc = new SgmlDocument();

            doc.Load(uri);

            return doc;
        }

        private Uri ResolveFileUrl(String fileName)
        {
            return new Uri(String.Format("file://{0}", Path.Combine(fileDir, fileName)));
        }

        private void SaveDocument(SgmlDocument doc, String fileName)
        {
            TextWriter tr = new StringWriter();
            doc.Save(tr);

            // The file text is doc.ToString(), encoded as UTF-8 and written into saveDir under
            // fileName, replacing any existing file.
            File.WriteAllText(Path.Combine(saveDir, fileName), doc.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Has no TestMethod attribute, so the runner never calls it; it walks the XmlReader and
        /// XPathNavigator views of a document loaded from a local folder Uri.
        /// </summary>
        public void Main()
        {
            Uri url = new Uri(@"C:\Documents and Settings\Sample User\Рабочий стол\WCS 2010 03 07\Test\Engine.Sgml.Test\WebPages\");
            SgmlDocument html = new SgmlDocument();
            html.Load(url);

            String htmlString = html.ToString();
            System.Xml.XmlReader reader = html.CreateReader();
            // Read must move the reader onto the first node before the ReadInnerXml and
            // ReadOuterXml calls can read anything.
            bool reader_bool = reader.Read();

            String innerXml = reader.ReadInnerXml();
            // ReadInnerXml leaves the reader past the current element, so ReadOuterXml reads
            // whatever node follows it.
            String outerXml = reader.ReadOuterXml();

            System.Xml.XPath.XPathNavigator nav = html.CreateNavigator();
            System.Xml.XPath.XPathNodeIterator nodeIterator = nav.Select(".//a");
        }

        /// <summary>
        ///A test for Load (Empty Document)
        ///</summary>
        [TestMethod]
        public void ReadEmptyFile()
        {
            SgmlDocument target = new SgmlDocument();

            // An empty sample file must give a Root with no nodes, and both serializations must be
            // empty or whitespace only.
            target.Load(this.ResolveFileUrl("Empty Example.xml"));

            String docString = target.ToString();
            String docXmlString = target.ToXml();

            Assert.IsTrue(target.Root.Nodes.Count == 0);
            Assert.IsTrue(String.IsNullOrWhiteSpace(docString));
            Assert.IsTrue(String.IsNullOrWhiteSpace(docXmlString));
        }

        /// <summary>
        ///A test for Load (Document from TextReader)
        ///</summary>
        [TestMethod]
        public void LoadDocumentFromTextReader()
        {
            SgmlDocument target = new SgmlDocument();

            // The whole file is read into memory first and handed to the Stream overload of Load;
            // the stream is disposed once Load returns.
            MemoryStream data = new MemoryStream(File.ReadAllBytes(ResolveFileUrl("HTML Example 001.xml").LocalPath));
            target.Load(data);
            data.Dispose();
        }

        /// <summary>
        ///A test for Load (Document from Internet)
        ///</summary>
        [TestMethod, Ignore("needs the internet")]
        public void LoadDocumentFromInternet()
        {
            SgmlDocument target = new SgmlDocument();

            Uri uri = new Uri("http://www.homedepot.com/");
            target.Load(uri);

            String docString = target.ToString();
            String docXmlString = target.ToXml();
        }

        /// <summary>
        ///A test for Load (Document from Internet)
        ///</summary>
        [TestMethod, Ignore("needs the internet")]
        public void LoadDocumentFromInternetGoogle()
        {
            // The second argument "html" is passed along with the DTD Uri; the resulting schema is
            // given to the document constructor.
            DtdSchema dtd = DtdSchema.Load(new Uri("http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd"), "html");

            SgmlDocument target = new SgmlDocument(dtd);

            Uri uri = new Uri("http://www.google.com/search?q=Crawling");

            target.Load(uri);
            String docString = target.ToString();

            IEnumerable<SElement> elements = target.SelectElements("html/body//p/a");
            // Prints the href of each anchor in a paragraph inside body.
            foreach (SElement element in elements)
                Debug.Print((String)element.Attribute("href"));
        }

        /// <summary>
        ///A test for Save (Save Document to the String Writer)
        ///</summary>
        [TestMethod]
        public void SaveDocumentToTextWriter()
        {
            SgmlDocument doc = LoadDocument("HTML Example 001.xml");

            // ToString and Save to a TextWriter must produce exactly the same text under ordinal
            // comparison.
            String docString = doc.ToString();

            StringWriter strWriter = new StringWriter();
            doc.Save(strWriter);

            // The text is taken from the writer's StringBuilder before Close is called on the
            // writer.
            StringBuilder strBuilder = strWriter.GetStringBuilder();
            String saveDocString = strBuilder.ToString();

            strWriter.Close();

            Assert.IsTrue(String.Equals(docString, saveDocString, StringComparison.Ordinal));
        }

        /// <summary>
        ///A test for Save (Save Document to the Stream with an encoding) and ToXml
        ///</summary>
        [TestMethod]
        public void SaveDocumentWithEncodingAndReadAsXml()
        {
            SgmlDocument doc = new SgmlDocument();
            // Cyrillic in an attribute and in text, an escaped ampersand, a b element holding the
            // word xmlns, and a br with no end tag.
            doc.Load(new StringReader("<p title=\"Привет\">Текст &amp; <b>xmlns</b><br>"));

            MemoryStream saveStream = new MemoryStream();
            // Saved as UTF-16 little-endian and decoded the same way; StringAssert.Contains checks
            // only part of the text, so any byte order mark or elements written around it do not
            // matter.
            doc.Save(saveStream, Encoding.Unicode);
            String saveDocString = Encoding.Unicode.GetString(saveStream.ToArray());
            // The ampersand must stay escaped as &amp; and the unclosed br must be written as the
            // empty tag br/.
            StringAssert.Contains(saveDocString, "title=\"Привет\">Текст &amp; <b>xmlns</b><br/>");

            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            // LoadXml throws on anything that is not well-formed. InnerText joins the text nodes
            // of p: "Текст " plus the unescaped "& " plus "xmlns" from b, and br adds nothing,
            // giving "Текст & xmlns".
            xml.LoadXml(doc.ToXml());
            Assert.AreEqual("Текст & xmlns", xml.SelectSingleNode("//p").InnerText);
        }

        /// <summary>
        ///A test for ToXml when content is gathered into a root written as an empty tag
        ///</summary>
        [TestMethod]
        public void ReadAsXmlRootWrittenEmpty()
        {
            SgmlDocument doc = new SgmlDocument();
            doc.ValidatorBehavior.DtdDisabled = true;
            doc.Load(new StringReader("<root/>text<p>"));

            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            xml.LoadXml(doc.ToXml());
            // XML allows one document element and no text at top level, so LoadXml succeeds only
            // if text and p end up under a single root; the count requires exactly two child nodes
            // there.
            Assert.AreEqual(2, xml.DocumentElement.ChildNodes.Count);
        }

        /// <summary>
        ///A test for Save: the writer stays the caller's, even after a garbage collection
        ///</summary>
        [TestMethod]
        public void SaveLeavesTheWriterOpen()
        {
            SgmlDocument doc = new SgmlDocument();
            doc.Load(new StringReader("<p>x"));
            StringWriter writer = new StringWriter();
            // Save writes into a writer owned by the test.
            doc.Save(writer);
            // Forcing a collection and running pending finalizers would close the writer if
            // anything created by Save closed it on finalization.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Write on a closed StringWriter throws ObjectDisposedException, so this line also
            // checks that the writer is still open.
            writer.Write("<!-- more -->");
            // The appended comment must follow the saved text directly, with nothing added by Save
            // after the document.
            Assert.AreEqual(doc.ToString() + "<!-- more -->", writer.ToString());
        }

        /// <summary>
        ///A test for Save: the DOCTYPE is written as it was read
        ///</summary>
        [TestMethod]
        public void SaveDoctypeAsRead()
        {
            // Covers a bare name, PUBLIC only, a relative SYSTEM id, a Windows path with
            // backslashes, an internal subset, and PUBLIC with a system id.
            String[] doctypes = {
                "<!DOCTYPE html>",
                "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\">",
                "<!DOCTYPE shop SYSTEM \"shop.dtd\">",
                "<!DOCTYPE shop SYSTEM \"C:\\dtd\\shop.dtd\">",
                "<!DOCTYPE shop SYSTEM \"shop.dtd\" [ <!ENTITY x \"y\"> ]>",
                "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">" };
            foreach (String doctype in doctypes)
            {
                SgmlDocument doc = new SgmlDocument();
                doc.Load(new StringReader(doctype + "<p>x"));
                // Each doctype must come out exactly as written, followed directly by an HTML
                // element, even when the doctype names shop rather than html.
                StringAssert.StartsWith(doc.ToString(true), doctype + "<HTML>");
            }

            // A DOCTYPE after a comment is moved to the front, not dropped.
            SgmlDocument commented = new SgmlDocument();
            commented.Load(new StringReader("<!-- c --><!DOCTYPE html><p>x"));
            StringAssert.StartsWith(commented.ToString(true), "<!DOCTYPE html><HTML>");
        }

        /// <summary>
        ///A test for CreateReader: moves between an element and its attributes
        ///</summary>
        [TestMethod]
        public void ReadAsXmlMovesToAttributes()
        {
            SgmlDocument doc = new SgmlDocument();
            // Two p elements with unquoted attribute values; the first has id then title, the
            // second only class.
            doc.Load(new StringReader("<p id=a title=t>x<p class=c>y"));
            System.Xml.XmlReader reader = doc.CreateReader();
            // Stops on the first node named p, the element that carries id and title.
            while (reader.Read() && reader.Name != "p") { }

            Assert.IsTrue(reader.MoveToAttribute("title"));
            Assert.AreEqual("title", reader.Name);
            Assert.AreEqual("t", reader.Value);
            // Per the XmlReader contract, MoveToElement returns true when it moves back from an
            // attribute and false when the reader is already on the element.
            Assert.IsTrue(reader.MoveToElement());
            Assert.IsFalse(reader.MoveToElement());
            Assert.AreEqual("p", reader.Name);

            // On the next element the walk starts at its own first attribute.
            reader.MoveToAttribute("id");
            // Skips the text node "x" and any other non-element nodes until the second p is
            // reached.
            while (reader.Read() && reader.NodeType != System.Xml.XmlNodeType.Element) { }
            // From the element, MoveToNextAttribute must go to that element's first attribute,
            // class, not to one after the attribute visited earlier.
            Assert.IsTrue(reader.MoveToNextAttribute());
            Assert.AreEqual("class", reader.Name);

            // A DOCTYPE with an internal subset is read into an XmlDocument.
            doc.Load(new StringReader("<!DOCTYPE html [ <!ENTITY x \"y\"> ]><p>x"));
            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
            // XmlDocument.Load pulls the doctype from the reader; with the internal subset present
            // the DocumentType node must still be named html.
            xml.Load(doc.CreateReader());
            Assert.AreEqual("html", xml.DocumentType.Name);
        }

        /// <summary>
        ///A test for Load (Stream) in the Unicode encodings, with and without a byte order mark
        ///</summary>
        [TestMethod]
        public void LoadDocumentInUnicodeEncodings()
        {
            // ü is outside ASCII, so decoding with the wrong encoding would change the text and
            // fail the comparison.
            String text = "<p title=\"ü\">x</p>";
            SgmlDocument doc = new SgmlDocument();
            doc.Load(new StringReader(text));
            // The expected text comes from a TextReader load, which involves no byte decoding at
            // all.
            String expected = doc.ToString(true);

            // UTF-16 little- and big-endian, then UTF-32 little-endian and big-endian, each UTF-32
            // encoding built with a byte order mark; with two mark settings that makes eight loads
            // into the same document.
            Encoding[] encodings = { Encoding.Unicode, Encoding.BigEndianUnicode, new UTF32Encoding(false, true), new UTF32Encoding(true, true) };
            foreach (Encoding encoding in encodings)
            {
                foreach (Boolean mark in new[] { true, false })
                {
                    // GetBytes never adds the preamble, so the mark is prepended from GetPreamble
                    // only when mark is true; without it the loader must tell the encoding from
                    // the bytes alone.
                    byte[] bytes = encoding.GetBytes(text);
                    if (mark)
                        bytes = encoding.GetPreamble().Concat(bytes).ToArray();
                    doc.Load(new MemoryStream(bytes));
                    Assert.AreEqual(expected, doc.ToString(true), encoding.WebName);
                    // The detected encoding must match too, for example code page 1200 for
                    // Encoding.Unicode; WebName in the message shows which case failed.
                    Assert.AreEqual(encoding.CodePage, doc.Encoding.CodePage, encoding.WebName);
                }
            }
        }

        /// <summary>
        ///A test for copying the nodes of an element into an array from an index
        ///</summary>
        [TestMethod]
        public void CopyNodesToArray()
        {
            SgmlDocument doc = new SgmlDocument();
            doc.Load(new StringReader("<p>x"));
            // One slot longer than the node count, so copying from index 1 still fits: with one
            // node the array has length 2.
            SElement[] nodes = new SElement[doc.Root.Nodes.Count + 1];
            ((System.Collections.ICollection)doc.Root.Nodes).CopyTo(nodes, 1);
            // The cast selects the non-generic ICollection.CopyTo(Array, int); slot 0 must stay
            // null and slot 1 must hold the first node.
            Assert.IsNull(nodes[0]);
            Assert.AreSame(doc.Root.FirstNode, nodes[1]);
        }

        /// <summary>
        ///A test for Save (Save Document to the Stream)
        ///</summary>
        [TestMethod]
        public void SaveDocumentToStream()
        {
            // Uses its own document rather than the shared one from LoadDocument.
            Uri uri = ResolveFileUrl("HTML Example 009.xml");

            SgmlDocument doc = new SgmlDocument();
            doc.Load(uri);

            String docString = doc.ToString();

            Stream saveStream = new MemoryStream();
            doc.Save(saveStream);

            // Save leaves the position at the end of the stream, so it is rewound before reading;
            // disposing the StreamReader also disposes the stream.
            saveStream.Position = 0;

            String saveDocString = null;

            using (StreamReader reader = new StreamReader(saveStream))
            saveDocString = reader.ReadToEnd();

            Assert.IsTrue(String.Equals(docString, saveDocString, StringComparison.Ordinal));

            // With PreserveWhitespace set the sample is reloaded, and ToString(true) must again
            // match what Save writes.
            doc.ValidatorBehavior.PreserveWhitespace = true;
            doc.Load(uri);

            docString = doc.ToString(true);
            saveStream = new MemoryStream();
            doc.Save(saveStream);

            saveStream.Position = 0;

            saveDocString = null;

            using (StreamReader reader = new StreamReader(saveStream))
                saveDocString = reader.ReadToEnd();

            Assert.IsTrue(String.Equals(docString, saveDocString, StringComparison.Ordinal));
        }

        /// <summary>
        ///A test for Load (Document Sample 001)
        ///</summary>
        [TestMethod]
        public void AllocateTRelementsTest()
        {
            SgmlDocument target = LoadDocument("HTML Example 001.xml");

            String docString = target.ToString();
            String docXmlString = target.ToXml();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            // XPath name tests are case-sensitive, so each step must use the exact case in which
            // the parser names that element, FORM and TBODY here.
            Assert.IsTrue(3 == nav.Select(".//FORM/div/table/TBODY/tr").Count);

            SaveDocument(target, "HTML Example 001.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 002)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample002()
        {
            SgmlDocument target = LoadDocument("HTML Example 002.xml");

            String docString = target.ToString();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            // Exactly four li children under the ul whose id is availMsg.
            Assert.IsTrue(4 == nav.Select(".//ul[@id = 'availMsg']/li").Count);

            SaveDocument(target, "HTML Example 002.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 003)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample003()
        {
            SgmlDocument target = LoadDocument("HTML Example 003.xml");

            String docString = target.ToString();
            String docXmlString = target.ToXml();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            Assert.IsTrue(5 == nav.Select(".//table/TBODY/TR/td").Count);
            Assert.IsTrue(1 == nav.Select(".//table/TBODY/TR/td/ul/li").Count);

            SaveDocument(target, "HTML Example 003.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 004)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample004()
        {
            SgmlDocument target = LoadDocument("HTML Example 004.xml");

            String docString = target.ToString();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            SaveDocument(target, "HTML Example 004.html");

            // SelectElement returns the first ul in document order, and the counts below are taken
            // under it.
            SElement element = target.SelectElement(".//ul");
            Assert.IsNotNull(element);

            // Elements() counts only child elements; seven are expected, three of them a.
            Assert.IsTrue(element.Elements().Count() == 7);

            IEnumerable<SElement> aElements = element.SelectElements("a");
            Assert.IsTrue(aElements.Count() == 3);

            foreach (SElement aElement in aElements)
                Assert.IsTrue(aElement.NextNode.LocalName == "li");
        }

        /// <summary>
        ///A test for Load (Document Sample 005)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample005()
        {
            SgmlDocument target = LoadDocument("HTML Example 005.xml");

            String docString = target.ToString();

            SaveDocument(target, "HTML Example 005.html");

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            // Five tr rows under form, table and TBODY.
            Assert.IsTrue(5 == nav.Select(".//form/table/TBODY/tr").Count);
        }


        [TestMethod]
        public void ReadHtmlExample006()
        {
            SgmlDocument target = LoadDocument("HTML Example 006.xml");

            String docString = target.ToString();
            String docXmlString = target.ToXml();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();

            Assert.IsNotNull(nav.SelectSingleNode(".//div[@id = 'main']"));

            SaveDocument(target, "HTML Example 006.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 007)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample007()
        {
            SgmlDocument target = LoadDocument("HTML Example 007.xml");

            String docString = target.ToString();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            Assert.IsNotNull(nav.SelectSingleNode(".//div[@id = 'main']"));

            SaveDocument(target, "HTML Example 007.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 008)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample008()
        {
            SgmlDocument target = LoadDocument("HTML Example 008.xml");

            SaveDocument(target, "HTML Example 008.html");

            String docString = target.ToString();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            // Skips the first two div children and the last one: with n divs the count is n minus
            // 3, so 8 means 11 div children.
            Assert.IsTrue(8 == nav.Select(".//div[@id = 'famRCol']/div[position() > 2 and position() != last()]").Count);
        }

        /// <summary>
        ///A test for Load (Document Sample 009)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample009()
        {
            SgmlDocument target = LoadDocument("HTML Example 009.xml");

            SaveDocument(target, "HTML Example 009.html");

            String docString = target.ToString();
            String docXmlString = target.ToXml();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            // Looks for the inner TBODY of the third tr row first.
            System.Xml.XPath.XPathNavigator tbody = nav.SelectSingleNode(".//form[@name = 'itemList']/table/TBODY/tr[3]/td/table/TBODY");

            if (tbody == null)
                tbody = nav.SelectSingleNode(".//form[@name = 'itemList']/table/tr[3]/td/table");

            Assert.IsNotNull(tbody);
            // The inner table must hold 62 tr rows.
            Assert.IsTrue(62 == tbody.Select("tr").Count);
        }

        /// <summary>
        ///A test for Load (Document Sample 010)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample010()
        {
            SgmlDocument target = LoadDocument("HTML Example 010.xml");

            SaveDocument(target, "HTML Example 010.html");

            String docString = target.ToString();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            // UnderlyingObject gives the object behind the navigator node; "as" yields null if
            // that is not an SElement.
            SElement element = nav.SelectSingleNode(".//div[@class = 'item-caption']").UnderlyingObject as SElement;

            Assert.IsTrue(3 == nav.Select(".//div[@class = 'item-caption']/b").Count);
        }

        /// <summary>
        ///A test for Load (Document Sample 011)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample011()
        {
            SgmlDocument target = LoadDocument("HTML Example 011.xml");

            SaveDocument(target, "HTML Example 011.html");

            String docString = target.ToString();
            String docXmlString = target.ToXml();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            // Attribute equality compares the whole value, so a class of exactly "item" or "item
            // firstRow" matches, and any other class list does not.
            Assert.IsTrue(46 == nav.Select(".//div[@id = 'shelfDiv']/div[@id = 'border']/div[@class = 'item' or @class = 'item firstRow']").Count);
        }

        /// <summary>
        ///A test for Load (Document Sample 012)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample012()
        {
            SgmlDocument target = LoadDocument("HTML Example 012.xml");

            String docString = target.ToString();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            // OuterXml of the navigator serializes the whole document as XML.
            String docXmlString = nav.OuterXml;

            Assert.IsTrue(2 == nav.Select(".//BODY/ul").Count);
            // The navigator and SelectElements must agree on the same path.
            Assert.IsTrue(2 == target.SelectElements(".//BODY/ul").Count());

            SaveDocument(target, "HTML Example 012.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 013)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample013()
        {
            SgmlDocument target = LoadDocument("HTML Example 013.xml");

            String docString = target.ToString();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            System.Xml.XPath.XPathNavigator element = nav.SelectSingleNode(".//div[@id = 'main']");

            Assert.IsNotNull(element);

            SaveDocument(target, "HTML Example 013.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 014)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample014()
        {
            SgmlDocument target = LoadDocument("HTML Example 014.xml");

            String docString = target.ToString();

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();

            Assert.IsNotNull(nav.SelectSingleNode(".//ul[@id = 'availMsg']/li[@class = 'unvIntShip']"));

            SaveDocument(target, "HTML Example 014.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 015)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample015()
        {
            SgmlDocument target = LoadDocument("HTML Example 015.xml");

            String docString = target.ToString();

            // The wildcard accepts any element carrying id topnav, with the ul nested below it.
            Assert.IsNotNull(target.SelectElement(".//*[@id = 'topnav']/div/ul/li/ul"));

            SaveDocument(target, "HTML Example 015.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 016)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample016()
        {
            SgmlDocument target = LoadDocument("HTML Example 016.xml");

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            String docString = target.ToString();
            String docXmlString = target.ToXml();

            // The * step accepts any child of tr, and the b must sit directly inside another b.
            Assert.IsNotNull(target.SelectElement(".//table[@class = 'cardsGrid']/TBODY/tr/*/b/b"));

            SaveDocument(target, "HTML Example 016.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 017)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample017()
        {
            // Checks only that loading, navigation, both serializations and saving throw nothing.
            SgmlDocument target = LoadDocument("HTML Example 017.xml");

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            String docString = target.ToString();
            String docXmlString = target.ToXml();

            SaveDocument(target, "HTML Example 017.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 018)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample018()
        {
            SgmlDocument target = LoadDocument("HTML Example 018.xml");

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            String docString = target.ToString();
            String docXmlString = target.ToXml();

            SaveDocument(target, "HTML Example 018.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 019)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample019()
        {
            SgmlDocument target = LoadDocument("HTML Example 019.xml");

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            String docString = target.ToString();
            String docXmlString = target.ToXml();

            SaveDocument(target, "HTML Example 019.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 020)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample020()
        {
            SgmlDocument target = LoadDocument("HTML Example 020.xml");

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            String docString = target.ToString();
            String docXmlString = target.ToXml();

            SaveDocument(target, "HTML Example 020.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 021)
        ///</summary>
        [TestMethod]
        public void ReadHtmlExample021()
        {
            SgmlDocument target = LoadDocument("HTML Example 021.xml");

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            String docString = target.ToString();
            String docXmlString = target.ToXml();

            SaveDocument(target, "HTML Example 021.html");
        }

        /// <summary>
        ///A test for Load (Document Sample 022)
        ///</summary>
        [TestMethod]
        public void AppendToExistingBlocksTest()
        {
            // As with the tests above, no content is asserted; the test passes once loading,
            // serializing and saving complete.
            SgmlDocument target = LoadDocument("AppendToExistingBlocks (Infinity Loop Error).xml");

            System.Xml.XPath.XPathNavigator nav = target.CreateNavigator();
            String docString = target.ToString();
            String docXmlString = target.ToXml();

            SaveDocument(target, "AppendToExistingBlocks (Infinity Loop Error).html");
        }

        /// <summary>
        ///A test for Load (Document Sample 023)
        ///</summary>
        [TestMethod]
        public void ReadXmlExample001()
        {
            SgmlDocument target = LoadDocument("XML Example 001.xml");

            String docString = target.ToString();
            String docXmlString = target.ToXml();

            // Unlike the empty file, this sample must produce visible text in both serializations.
            Assert.IsFalse(String.IsNullOrWhiteSpace(docString));
            Assert.IsFalse(String.IsNullOrWhiteSpace(docXmlString));
        }

        /// <summary>
        ///A test for Load (Document Sample 024)
        ///</summary>
        [TestMethod]
        public void ReadXmlExample002()
        {
            SgmlDocument target = LoadDocument("XML Example 002.xml");

            // Three child elements at Root, with html as the last node.
            Assert.IsTrue(target.Root.Elements().Count() == 3);
            Assert.IsTrue(target.Root.LastNode.LocalName == "html");

            String docString = target.ToString();
            String docXmlString = target.ToXml();

            Assert.IsFalse(String.IsNullOrWhiteSpace(docString));
            Assert.IsFalse(String.IsNullOrWhiteSpace(docXmlString));
        }

        /// <summary>
        ///A test for Load (Document Sample 025)
        ///</summary>
        [TestMethod]
        public void ReadXmlExample003()
        {
            SgmlDocument target = LoadDocument("XML Example 003.xml");

            String docString = target.ToString();

            Assert.IsTrue(target.Root.Elements().Count() == 3);
            // The first node at Root must be a processing instruction and the last must be named
            // root.
            Assert.IsTrue(target.Root.FirstNode.NodeType == SgmlNodeType.ProcessingInstruction);
            Assert.IsTrue(target.Root.LastNode.LocalName == "root");

            String docXmlString = target.ToXml();

            Assert.IsFalse(String.IsNullOrWhiteSpace(docString));
            Assert.IsFalse(String.IsNullOrWhiteSpace(docXmlString));
        }

        /// <summary>
        ///A test for Load (Document Sample 026)
        ///</summary>
        [TestMethod]
        public void ReadXmlExample004()
        {
            SgmlDocument target = LoadDocument("XML Example 004.xml");

            // The only check is that loading and ToString throw nothing.
            String docString = target.ToString();
        }
    }
}
