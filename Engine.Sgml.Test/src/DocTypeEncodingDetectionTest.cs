using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Engine.Sgml.Test
{
    /// <summary>
    ///This is a test class for DocTypeEncodingDetectionTest and is intended
    ///to contain all DocTypeEncodingDetectionTest Unit Tests
    ///</summary>
    [TestClass()]
    public class DocTypeEncodingDetectionTest
    {
        /// <summary>
        /// MSTest assigns this through the TestContext setter before each test runs.
        /// </summary>
        private TestContext testContextInstance;

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get
            {
                return testContextInstance;
            }
            set
            {
                testContextInstance = value;
            }
        }

        /// <summary>
        ///A test for DetectDocumentType
        ///</summary>
        [TestMethod()]
        public void DetectDocumentTypeTest()
        {
            string value = "application/xhtml+xml";
            SgmlDocumentType expected = SgmlDocumentType.Html;
            SgmlDocumentType actual;
            // The label is passed as given, so the test covers only this exact string mapping to
            // Html.
            actual = Engine.Sgml.Decoding.Detector.DetectDocumentType(value);
            Assert.AreEqual(expected, actual);
        }

        /// <summary>
        ///A test for DetectEncoding
        ///</summary>
        [TestMethod()]
        public void DetectEncodingTest()
        {
            string value = string.Empty;
            System.Text.Encoding expected = null;
            System.Text.Encoding actual;
            // An empty label is expected to give no encoding at all (null) rather than a default
            // one.
            actual = Engine.Sgml.Decoding.Detector.DetectEncoding(value);
            Assert.AreEqual(expected, actual);
            // Assert.Inconclusive throws, so this test is always reported as inconclusive, even
            // after the equality check above passes.
            Assert.Inconclusive("Verify the correctness of this test method.");
        }
    }
}
