/*
 * Each test builds a fresh SgmlDocument, sets flags on its ValidatorBehavior, loads one sample
 * file and then checks the resulting tree with path queries through SelectElement.
 * MyTestInitialize runs before every test: it finds the sample folders relative to the test run
 * directory and stores the document-samples path in fileDir, which each Load call combines with a
 * file name. The flags are set before Load, so they are in force while the file is parsed.
 * ToString and ToXml are called on the loaded tree to exercise serialization.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Engine.Dtd;
using Engine.Sgml;
using Engine.Sgml.Validation.Rules;

namespace Engine.Sgml.Test
{
  /// <summary>
  ///This is a test class for DocumentConfigurationTest and is intended
  ///to contain all DocumentConfigurationTest Unit Tests
  ///</summary>
  [TestClass()]
  public class DocumentConfigurationTest
  {

    /// <summary>
    /// Backing field for TestContext, which the test framework assigns before tests run.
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
    /// Absolute path of the Document Samples folder, set in MyTestInitialize; every Load in this
    /// class depends on it.
    /// </summary>
    string fileDir;
    #region Additional test attributes
    [TestInitialize()]
    public void MyTestInitialize()
    {
      // The directory two levels above TestDir is treated as the folder that holds the three
      // sample folders.
      DirectoryInfo root = Directory.GetParent(TestContext.TestDir).Parent;
      DirectoryInfo dtdSchemeDir =
        new DirectoryInfo(Path.Combine(root.FullName, "Scheme Samples"));
      DirectoryInfo savedDocDir =
        new DirectoryInfo(Path.Combine(root.FullName, "Saved Docs"));
      root = new DirectoryInfo(Path.Combine(root.FullName, "Document Samples"));
      // All three folders must exist even though only the document-samples path is kept, so a
      // missing folder fails every test before its body runs.
      Assert.IsTrue(dtdSchemeDir.Exists);
      Assert.IsTrue(root.Exists);
      Assert.IsTrue(savedDocDir.Exists);
      fileDir = root.FullName;
    }
    #endregion


    /// <summary>
    ///A test for PreserveWhitespace
    ///</summary>
    [TestMethod()]
    public void PreserveWhiteSpaceTest()
    {
      SgmlDocument document = new SgmlDocument();
      #region SGML Behavior
      {
        // Set before Load so whitespace handling applies during parsing; the test passes if
        // loading and ToString(true) finish without throwing.
        document.ValidatorBehavior.PreserveWhitespace = true;
      }
      #endregion
      document.Load(new Uri(Path.Combine(fileDir, @"Preserve WhiteSpace.HTML")));
      var str = document.ToString(true);
    }

    /// <summary>
    ///A test for changing the validator behavior
    ///</summary>
    [TestMethod()]
    public void SgmlBehaviorChangedTest()
    {
      SgmlDocument document = new SgmlDocument();
      #region SGML Behavior
      {
        // Flipping PreserveWhitespace and DtdDisabled back and forth, in mixed order, on the same
        // behavior object must not throw; nothing is loaded here.
        document.ValidatorBehavior.PreserveWhitespace = true;
        document.ValidatorBehavior.PreserveWhitespace = false;
        document.ValidatorBehavior.DtdDisabled = true;
        document.ValidatorBehavior.DtdDisabled = false;
        document.ValidatorBehavior.PreserveWhitespace = true;
        document.ValidatorBehavior.DtdDisabled = true;
        document.ValidatorBehavior.DtdDisabled = false;
        document.ValidatorBehavior.PreserveWhitespace = false;
        document.ValidatorBehavior.PreserveWhitespace = true;
      }
      #endregion
    }

    /// <summary>
    ///A test for CaseSensitiveTags
    ///</summary>
    [TestMethod()]
    public void CaseSensitiveTagsIsFalse()
    {
      SgmlDocument document = new SgmlDocument();
      #region SGML Behavior
      {
        // With case-insensitive tags, DIV and div match the same elements, so queries in either
        // case succeed, and div[2] requires at least two such children under BODY.
        document.ValidatorBehavior.CaseSensitiveTags = false;
      }
      #endregion
      document.Load(new Uri(Path.Combine(fileDir, @"Document Configuration 001.xml")));

      string str = document.ToString();
      string xml = document.ToXml();

      Assert.IsNotNull(document.SelectElement(".//BODY/DIV[1]"));
      Assert.IsNotNull(document.SelectElement(".//BODY/div[1]"));
      Assert.IsNotNull(document.SelectElement(".//BODY/div[2]"));
    }

    /// <summary>
    ///A test for CaseSensitiveTags
    ///</summary>
    [TestMethod()]
    public void CaseSensitiveTagsIsTrue()
    {
      SgmlDocument document = new SgmlDocument();
      #region SGML Behavior
      {
        // With case-sensitive tags, DIV and div are different names, so the sample must yield a
        // lowercase div nested in the first DIV as well as one directly under BODY.
        document.ValidatorBehavior.CaseSensitiveTags = true;
      }
      #endregion
      document.Load(new Uri(Path.Combine(fileDir, @"Document Configuration 001.xml")));

      string str = document.ToString();
      string xml = document.ToXml();

      Assert.IsNotNull(document.SelectElement(".//BODY/DIV[1]/div"));
      Assert.IsNotNull(document.SelectElement(".//BODY/div[1]"));
    }

    /// <summary>
    ///A test for RemoveIllegalElements
    ///</summary>
    [TestMethod()]
    public void RemoveIllegalElementsIsTrue()
    {
      SgmlDocument document = new SgmlDocument();
      #region SGML Behavior
      {
        // With illegal-element removal on, BODY must end with exactly two children, which must
        // include a DIV element and a text node.
        document.ValidatorBehavior.CaseSensitiveTags = true;
        document.ValidatorBehavior.RemoveIllegalElements = true;
      }
      #endregion
      document.Load(new Uri(Path.Combine(fileDir, @"Document Configuration 003.xml")));

      string str = document.ToString();
      string xml = document.ToXml();

      Assert.IsTrue(document.SelectElement(".//BODY").Elements().Count() == 2);
      Assert.IsNotNull(document.SelectElement(".//BODY/DIV"));
      Assert.IsNotNull(document.SelectElement(".//BODY/text()"));
    }

    /// <summary>
    ///A test for IgnoreComments
    ///</summary>
    [TestMethod()]
    public void IgnoreComments()
    {
      SgmlDocument document = new SgmlDocument();
      #region SGML Behavior
      {
        document.ValidatorBehavior.IgnoreComments = true;
        document.ValidatorBehavior.CaseSensitiveTags = false;
      }
      #endregion
      document.Load(new Uri(Path.Combine(fileDir, @"Document Configuration 002.xml")));

      string str = document.ToString();
      string xml = document.ToXml();

      SElement element = document.SelectElement(".//HEAD/*");
      Assert.IsTrue(element.NodeType != SgmlNodeType.Comment);
      element = document.SelectElement(".//BODY/*");
      Assert.IsNull(element);
      element = document.Root.FirstNode.LastNode;
      Assert.IsTrue(element.NodeType != SgmlNodeType.Comment);
    }

    /// <summary>
    ///A test for ProhibitDtdSchema
    ///</summary>
    [TestMethod()]
    public void ProhibitDtdSchema()
    {
      SgmlDocument document = new SgmlDocument();
      #region SGML Behavior
      {
        // With the DTD disabled, the asserts require one root element, Deployment, with the
        // sample's nesting intact, for example table inside img and li directly inside table.
        document.ValidatorBehavior.DtdDisabled = true;
      }
      #endregion
      document.Load(new Uri(Path.Combine(fileDir, @"Document Configuration 004.xml")));

      string str = document.ToString();
      string xml = document.ToXml();

      Assert.IsTrue(document.Root.Elements().Count() == 1);
      Assert.IsNotNull(document.SelectElement("Deployment"));
      Assert.IsNotNull(document.SelectElement("Deployment/img/table"));
      Assert.IsNotNull(document.SelectElement("Deployment/table/tr"));
      Assert.IsNotNull(document.SelectElement("Deployment/table/li"));
      Assert.IsNotNull(document.SelectElement("Deployment/tr"));
    }
  }
}
