/*
 * Loads SgmlDocument instances from a local sample page and, in tests marked Ignore because they
 * need network access, from web pages, once against an XHTML strict DTD. The crawl test keeps
 * three documents alive and calls Load on each again and again. result pages go into one, linked
 * pages into another and links found on those into a third. Links are filtered before they are
 * followed, and I/O and web errors on a single page are swallowed so the crawl goes on. The last
 * test downloads a page with HttpWebRequest and writes its text into the samples directory.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Engine.Dtd;
using Engine.Dtd.Schema;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Engine.Sgml.Test
{
    /// <summary>
    ///This is a test class for DocumentLoadTest and is intended
    ///to contain all DocumentLoadTest Unit Tests
    ///</summary>
    [TestClass]
    public class DocumentLoadTest
    {
        [TestMethod]
        public void LoadTest()
        {
            SgmlDocument document = new SgmlDocument();
            
            // The relative path is taken three directories above the build output directory and
            // made absolute with GetFullPath, because new Uri(string) throws UriFormatException on
            // a relative path.
            Uri uri = new Uri(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../Document Samples/Html Agility Pack Incorrect parsing of HTML4 optional end tags.html")));

            document.Load(uri);

            // There is no assertion: the test passes as long as loading and serializing throw
            // nothing.
            String docString = document.ToString(false);
        }

        [TestMethod, Ignore("needs the internet")]
        public void LoadGoogleStartPage()
        {
            // An absolute local path given to new Uri becomes a file Uri, so the DTD is read from
            // disk, while the page itself still comes over HTTP.
            DtdSchema dtd = DtdSchema.Load(new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml1-20020801/xhtml1-strict.dtd"), "html");
            
            SgmlDocument document = new SgmlDocument(dtd);

            Uri uri = new Uri("http://google.com");

            document.Load(uri);

            // Picks the first element in document order that carries an id attribute, whatever its
            // name.
            SElement btnG = document.SelectElement(".//*[@id]");

            String docString = document.ToString();
            String docXmlString = document.ToXml();
        }

        /// <summary>
        ///A test for Load (Document from Internet)
        ///</summary>
        [TestMethod, Ignore("needs the internet")]
        public void LoadSpecifiedDocumentFromInternet()
        {
            Uri uri = new Uri("http://www.robotstxt.org/guidelines.html");
            SgmlDocument target = new SgmlDocument();

            target.Load(uri);

            String docString = target.ToString(false);
        }

        /// <summary>
        ///A test for Document Crawling
        ///</summary>
        [TestMethod, Ignore("needs the internet")]
        public void LoadDocumentsFromInternetTest()
        {
            // Three separate documents, so loading a linked page never replaces the one whose
            // elements are still being enumerated.
            SgmlDocument document = new SgmlDocument();
            SgmlDocument subDocument = new SgmlDocument();

            SgmlDocument crawlingDocument = new SgmlDocument();

            // SourceLevels.All lets every trace message of this document through its switch.
            document.TraceSource.Switch.Level = SourceLevels.All;

            UrlResolver resolver = new UrlResolver();

            Uri ua = new Uri("http://www.google.com.ua/");

            Uri uri = new Uri(ua, "search?q=Freedom");

            document.Load(uri);

            int N = 1;

            // The loop ends only through the return when no next-page link is found, or through an
            // exception that is not caught below.
            while (true)
            {
                IEnumerable<SElement> result = document.SelectElements("html/body//p/a[@href]");

                foreach (SElement aElement in result)
                {
                    // The result link is resolved against the fixed base ua, not against the page
                    // it came from.
                    Uri pageUri = new Uri(ua, aElement.Attribute("href").Value);

                    try
                    {
                        Debug.Print(pageUri.ToString());
                        subDocument.Load(pageUri);
                        Debug.Print(subDocument.Url.ToString());

                        SaveDocument(subDocument);

                        // Links on the linked page are followed into crawlingDocument, so
                        // subDocument, whose elements this loop walks, is not reloaded
                        // mid-enumeration.
                        foreach (SElement hrefElement in subDocument.SelectElements(".//a[@href]"))
                        {
                            try
                            {
                                SAttribute hrefAttr = hrefElement.Attribute("href");

                                Assert.IsNotNull(hrefAttr, "The HREF attribute was not found.");

                                // If the Href attribute is ill-formed URL
                                if (!Uri.IsWellFormedUriString(hrefAttr.Value, UriKind.RelativeOrAbsolute)) continue;

                                Assert.IsNotNull(subDocument.Url);
                                // Resolved against the Url of the page the link was found on, so a
                                // relative href such as "a/b.html" lands beside that page; uri is
                                // reused as the next target.
                                uri = new Uri(subDocument.Url, hrefAttr.Value);

                                // Case-insensitive extension check: a path ending in
                                // "/files/Report.PDF" is skipped just like one ending in ".pdf".
                                if (Path.GetExtension(uri.LocalPath).Equals(".pdf", StringComparison.OrdinalIgnoreCase) ||
                                    Path.GetExtension(uri.LocalPath).Equals(".exe", StringComparison.OrdinalIgnoreCase))
                                    continue;

                                // Drops every other scheme, for example mailto: or javascript:
                                // links that parse as absolute Uris.
                                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                                    continue;
                            }
                            catch (UriFormatException) { continue; }
                            catch (ArgumentException exc) { Debug.Print(exc.ToString()); continue; }

                            try
                            {
                                Debug.Print(uri.ToString());
                                crawlingDocument.Load(uri);
                                SaveDocument(crawlingDocument);
                                Debug.Print(crawlingDocument.Url.ToString());
                            }
                            catch (System.IO.IOException) { continue; }
                            catch (WebException) { continue; }
                        }
                    }
                    catch (System.IO.IOException) { continue; }
                    catch (WebException) { continue; }
                }

                Debug.Print("Page number: {0}", N++);

                // Finds the next-page anchor by the text of its strong child; when it is absent
                // the crawl returns.
                SElement nextPageElement = document.SelectElement(".//a[strong[text() = 'Уперед']]");

                if (nextPageElement == null) return;

                // The next results page replaces the content of document, and the while loop
                // selects its links on the next pass.
                document.Load(new Uri(ua, nextPageElement.Attribute("href").Value));

                Boolean t = true;
            }
        }

        private void SaveDocument(SgmlDocument document)
        {
        }

        [TestMethod, Ignore("needs the internet")]
        public void LoadDocumentAndSave()
        {
            // User agent, timeout, proxy and cookie container all come from the shared default
            // settings.
            HttpRequestSettings httpRequestSettings = HttpRequestSettings.DefaultSettings;

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri("http://www.sample-site.example/"));

            httpWebRequest.UserAgent = httpRequestSettings.UserAgent;
            httpWebRequest.Timeout = httpRequestSettings.Timeout;
            httpWebRequest.Proxy = httpRequestSettings.WebProxy;
            httpWebRequest.CookieContainer = httpRequestSettings.CookieContainer;
            httpWebRequest.PreAuthenticate = false;
            httpWebRequest.Credentials = CredentialCache.DefaultCredentials;

            WebResponse wr = httpWebRequest.GetResponse();
            Stream dataStream = wr.GetResponseStream();

            // Code page 1251 is used both to decode the response and to write the file, so a page
            // in that code page is written back with the same bytes.
            Encoding enc = Encoding.GetEncoding(1251);
            StreamReader rdr = new StreamReader(dataStream, enc);

            String docFilename = @"Frame Declaration Null Error.xml";
            // Written into "Document Samples" three levels above the build output directory,
            // replacing any file of that name.
            File.WriteAllText(Path.Combine(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../Document Samples")), docFilename), rdr.ReadToEnd(), enc);
            Debug.Print(docFilename);
        }
    }
}
