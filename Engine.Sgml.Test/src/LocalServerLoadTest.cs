/*
 * Starts an HTTP listener on a free loopback port and runs a background task that answers exactly
 * two requests, each with an HTML page echoing the request's method, content type and body. It
 * then loads that page twice through SgmlDocument.Load, first as a GET with default settings and
 * then as a POST with form content, and checks the echoed values by selecting the paragraphs by
 * id. The listener is closed in finally, so a failing assertion still releases the port.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Engine.Sgml.Test
{
    /// <summary>
    ///Loads documents over HTTP from a server that the test starts on 127.0.0.1.
    ///</summary>
    [TestClass]
    public class LocalServerLoadTest
    {
        /// <summary>
        ///A test for Load (Document from an HTTP server, GET and POST)
        ///</summary>
        [TestMethod]
        public void LoadDocumentFromLocalServer()
        {
            // Port 0 makes the OS choose an unused port; the probe is stopped right away so
            // HttpListener can register the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Uri url = new Uri(String.Format("http://127.0.0.1:{0}/page", port));
            HttpListener listener = new HttpListener();
            // HttpListener prefixes must end with a slash; this one covers the "/page" URL
            // requested below.
            listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            // Answers two requests, then stops: the page names the method, content type and body it got.
            Task server = Task.Run(() =>
            {
                // The loop count must equal the number of Load calls below, or the final Wait
                // fails or a request goes unanswered.
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext context = listener.GetContext();
                    string body;
                    // A GET sends no body, so the body is read as "" and the body paragraph is
                    // empty for the first request.
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    byte[] page = Encoding.UTF8.GetBytes(String.Format(
                        "<HTML><HEAD><TITLE>Local</TITLE></HEAD><BODY><P id=\"method\">{0}<P id=\"type\">{1}<P id=\"body\">{2}</BODY></HTML>",
                        context.Request.HttpMethod, context.Request.ContentType, body));
                    context.Response.ContentType = "text/html; charset=utf-8";
                    context.Response.OutputStream.Write(page, 0, page.Length);
                    // Closing the response sends it to the client and ends that exchange before
                    // the next GetContext.
                    context.Response.Close();
                }
            });
            try
            {
                SgmlDocument document = new SgmlDocument();
                HttpRequestSettings settings = new HttpRequestSettings();
                settings.Timeout = 10 * 1000;
                document.Load(url, settings);

                Assert.AreEqual(url, document.Url);
                Assert.AreEqual("GET", document.SelectElement(".//P[@id = 'method']").FirstNode.Value);

                // The same settings object is reused, so the timeout carries over and only the
                // method, content type and content change.
                settings.Method = "POST";
                settings.ContentType = "application/x-www-form-urlencoded";
                settings.Content = "q=sgml+dtd";
                document.Load(url, settings);

                Assert.AreEqual("POST", document.SelectElement(".//P[@id = 'method']").FirstNode.Value);
                Assert.AreEqual("application/x-www-form-urlencoded", document.SelectElement(".//P[@id = 'type']").FirstNode.Value);
                Assert.AreEqual("q=sgml+dtd", document.SelectElement(".//P[@id = 'body']").FirstNode.Value);
                // True only if the server task answered both requests within the same 10 * 1000
                // wait.
                Assert.IsTrue(server.Wait(10 * 1000));
            }
            finally
            {
                // Closing the listener also makes a still pending GetContext in the server task
                // fail instead of blocking forever.
                listener.Close();
            }
        }
    }
}
