/*
 * Runs MSTest checks on how SgmlDocument repairs malformed input. The input comes from sample
 * files in folders that MyTestInitialize resolves, or from in-memory strings and streams. Each
 * test builds a document in one of three ways: with a DTD passed to the constructor or to Load,
 * with the built-in schema, or with the DTD disabled. It then calls Load, and usually ToString and
 * ToXml. The repaired tree is read back through XPath selection, positional element checks, exact
 * ToString(true) comparisons in AssertRepaired, or a ModelMatcher run whose captures must all be
 * Full and must reach the last child node. VerifyAnthology and VerifyTable hold the shape checks
 * shared by the anthology and table samples, and the path helpers depend on the two folder fields
 * set by an initializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Engine.Sgml;
using Engine.Dtd.Schema;
using Engine.Sgml.Matching;

namespace Engine.Sgml.Test
{
  
  
  /// <summary>
  /// Each test loads a sample document, alone or with a DTD, and checks the repaired tree. The
  /// checks cover either fixed element order or a ModelMatcher run that must cover every child with
  /// valid captures.
  /// </summary>
  [TestClass()]
  public class SgmlValidatorTest
  {

    /// <summary>
    /// Backs the TestContext property. The test runner assigns it through TestContext before
    /// MyTestInitialize runs, and MyTestInitialize reads TestDir from it.
    /// </summary>
    private TestContext testContextInstance;
    /// <summary>
    /// Absolute path of the DTD samples folder. ResolveSchemaUrl reads it, and so do the tests that
    /// call Path.Combine on it directly, so MyTestInitialize or InitializeForMain must set it
    /// first.
    /// </summary>
    private string schemaDir;
    /// <summary>
    /// Absolute path of the document samples folder. It is set the same way as schemaDir and read
    /// by ResolveFileUrl and by the tests that build their Uri by hand.
    /// </summary>
    private string fileDir;

    /// <summary>
    /// The runner builds a new instance for each test, so both folder fields start unset and
    /// MyTestInitialize fills them again before every test.
    /// </summary>
    public SgmlValidatorTest()
    {
    }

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
    /// Runs before every test and sets the schema and document sample folders that all path helpers
    /// depend on.
    /// </summary>
    [TestInitialize()]
    public void MyTestInitialize()
    {
      // TestDir sits below the solution folder. Its grandparent is taken as the root that holds
      // the Engine.Sgml.Test sample folders.
      System.IO.DirectoryInfo testDir = System.IO.Directory.GetParent(TestContext.TestDir).Parent;
      // Only DirectoryInfo objects are built here, and nothing is created on disk, so the Exists
      // checks below see the folders as they already are.
      System.IO.DirectoryInfo schemaDir = new System.IO.DirectoryInfo(System.IO.Path.Combine(testDir.FullName, "Scheme Samples"));
      System.IO.DirectoryInfo savePath = new System.IO.DirectoryInfo(System.IO.Path.Combine(testDir.FullName, "Saved Docs"));
      System.IO.DirectoryInfo fileDir = new System.IO.DirectoryInfo(System.IO.Path.Combine(testDir.FullName, "Document Samples"));

      // Missing sample folders fail in setup, so every test reports a clear failure instead of a
      // file-not-found error during Load.
      Assert.IsTrue(schemaDir.Exists);
      Assert.IsTrue(fileDir.Exists);
      Assert.IsTrue(savePath.Exists);
      // FullName is absolute, so later Path.Combine calls produce rooted paths that the Uri
      // constructor accepts as absolute file locations.
      this.schemaDir = schemaDir.FullName;
      this.fileDir = fileDir.FullName;
    }

    public void InitializeForMain()
    {
      // Resolves the same three folders from the current directory instead of TestContext. It
      // climbs three levels and does not check that the folders exist.
      System.IO.DirectoryInfo  myTestDir = System.IO.Directory.GetParent(System.IO.Directory.GetCurrentDirectory());
      myTestDir = myTestDir.Parent.Parent;
      // Here the three folders are looked up inside an Engine.Sgml.Test subfolder of the directory
      // reached by climbing. MyTestInitialize instead combines the folder names straight onto its
      // root. The separator is written as a backslash inside the verbatim string.
      System.IO.DirectoryInfo schemaDir = new System.IO.DirectoryInfo(System.IO.Path.Combine(myTestDir.FullName, @"Engine.Sgml.Test\Scheme Samples"));
      System.IO.DirectoryInfo savePath = new System.IO.DirectoryInfo(System.IO.Path.Combine(myTestDir.FullName, @"Engine.Sgml.Test\Saved Docs"));
      System.IO.DirectoryInfo fileDir = new System.IO.DirectoryInfo(System.IO.Path.Combine(myTestDir.FullName, @"Engine.Sgml.Test\Document Samples"));

      // As in MyTestInitialize, only the schema and document folders are kept in fields for the
      // path helpers.
      this.schemaDir = schemaDir.FullName;
      this.fileDir = fileDir.FullName;
    }

    /// <summary>
    /// Builds an absolute file URI for a document sample under fileDir. fileDir must be set by an
    /// initializer before this is called.
    /// </summary>
    private Uri ResolveFileUrl(string fileName)
    {
      return new Uri(string.Format("file://{0}", System.IO.Path.Combine(fileDir, fileName)));
    }

    /// <summary>
    /// Same as ResolveFileUrl, but resolves under the schema samples folder.
    /// </summary>
    private Uri ResolveSchemaUrl(string fileName)
    {
      // Used by the tests whose DTD lives in the schema samples folder. The returned Uri goes
      // straight to DtdSchema.Load.
      return new Uri(string.Format("file://{0}", System.IO.Path.Combine(schemaDir, fileName)));
    }

    [TestMethod()]
    public void ReadResume()
    {
      // DtdSchema.Load takes the DTD location and the name of the document element, and every Load
      // call here passes both. Here the Uri is made from an absolute path without
      // ResolveSchemaUrl, which the Uri constructor accepts as a file location.
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Resume.dtd")), "resume");
      // The schema given to the constructor is the one that governs the repair done by Load on
      // this document.
      SgmlDocument doc = new SgmlDocument(schema);
      // The five resume tests share Resume.dtd. They differ only in the malformed sample and in
      // the positions they assert.
      doc.Load(new Uri(System.IO.Path.Combine(fileDir, "Validator Resume.xml")));
      // The serializations are not asserted. They only require ToString and ToXml not to throw on
      // the repaired tree.
      string raw = doc.ToString();
      string xml = doc.ToXml();
    }

    [TestMethod()]
    public void ReadResume001()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Resume.dtd")), "resume");
      SgmlDocument doc = new SgmlDocument(schema);
      doc.Load(new Uri(System.IO.Path.Combine(fileDir, "Validator Bad Resume 001.xml")));
      string raw = doc.ToString();
      string xml = doc.ToXml();
      // SelectElement returns a single result: the first name element found at any depth below the
      // document.
      SElement node = doc.SelectElement(".//name");
      // A null result stops the test here, before the positional checks call Elements on it.
      Assert.IsNotNull(node);
      // Malformed input must not be split into two name elements.
      Assert.IsNull(node.SelectElement("following-sibling::name"));
      // After repair, name must hold firstName, nickName and lastName in this order. ElementAt
      // throws if fewer elements exist, which also fails the test.
      Assert.IsTrue(node.Elements().ElementAt(0).LocalName == "firstName");
      // LocalName is compared with ==, which is ordinal and case-sensitive, so a nickname element
      // spelled in another case fails this line.
      Assert.IsTrue(node.Elements().ElementAt(1).LocalName == "nickName");
      Assert.IsTrue(node.Elements().ElementAt(2).LocalName == "lastName");
      // Nodes counts all child nodes, not only elements. A null at index 3 means name has exactly
      // three children, with no leftover text or extra element.
      Assert.IsTrue(node.Nodes.GetOrDefault(3) == null);
    }

    [TestMethod()]
    public void ReadResume002()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Resume.dtd")), "resume");
      SgmlDocument doc = new SgmlDocument(schema);
      doc.Load(new Uri(System.IO.Path.Combine(fileDir, "Validator Bad Resume 002.xml")));
      string raw = doc.ToString();
      string xml = doc.ToXml();
      // This sample adds middleInitial to the children that name must hold, so four positions are
      // checked instead of three.
      SElement node = doc.SelectElement(".//name");
      Assert.IsNotNull(node);
      Assert.IsNull(node.SelectElement("following-sibling::name"));
      Assert.IsTrue(node.Elements().ElementAt(0).LocalName == "firstName");
      Assert.IsTrue(node.Elements().ElementAt(1).LocalName == "nickName");
      // middleInitial must be placed between nickName and lastName, as the declared order
      // requires.
      Assert.IsTrue(node.Elements().ElementAt(2).LocalName == "middleInitial");
      // lastName is the fourth element here. Unlike ReadResume001, no Nodes check forbids further
      // children after it.
      Assert.IsTrue(node.Elements().ElementAt(3).LocalName == "lastName");
    }

    [TestMethod()]
    public void ReadResume003()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Resume.dtd")), "resume");
      SgmlDocument doc = new SgmlDocument(schema);
      doc.Load(new Uri(System.IO.Path.Combine(fileDir, "Validator Bad Resume 003.xml")));
      string raw = doc.ToString();
      string xml = doc.ToXml();
      // The expectations match ReadResume001 on a different malformed sample: a single name, with
      // firstName, nickName and lastName as its first three elements.
      SElement node = doc.SelectElement(".//name");
      Assert.IsNotNull(node);
      Assert.IsNull(node.SelectElement("following-sibling::name"));
      Assert.IsTrue(node.Elements().ElementAt(0).LocalName == "firstName");
      Assert.IsTrue(node.Elements().ElementAt(1).LocalName == "nickName");
      // Only three positions are checked, so a fourth element after lastName would still pass.
      Assert.IsTrue(node.Elements().ElementAt(2).LocalName == "lastName");
    }

    [TestMethod()]
    public void ReadResume004()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Resume.dtd")), "resume");
      SgmlDocument doc = new SgmlDocument(schema);
      // Only the location element is examined in this sample, and name is not checked at all.
      doc.Load(new Uri(System.IO.Path.Combine(fileDir, "Validator Bad Resume 004.xml")));
      string raw = doc.ToString();
      string xml = doc.ToXml();
      // The five address parts must come out in declared order, whatever order they had in the
      // malformed source.
      SElement node = doc.SelectElement(".//location");
      // ElementAt(4) requires at least five element children. A sixth element after zip would not
      // fail the test.
      Assert.IsNotNull(node);
      Assert.IsTrue(node.Elements().ElementAt(0).LocalName == "street");
      Assert.IsTrue(node.Elements().ElementAt(1).LocalName == "suite");
      Assert.IsTrue(node.Elements().ElementAt(2).LocalName == "city");
      Assert.IsTrue(node.Elements().ElementAt(3).LocalName == "state");
      Assert.IsTrue(node.Elements().ElementAt(4).LocalName == "zip");
      }

    [TestMethod()]
    public void ReadTags()
    {
      SgmlDocument hdoc = new SgmlDocument();
      // With the DTD disabled, elements are kept in source order without content-model repair, so
      // the positional XPath checks below reflect the raw tag recovery.
      hdoc.ValidatorBehavior.DtdDisabled = true;
      // The Uri is built from the absolute sample path, as in the resume tests, rather than
      // through ResolveFileUrl.
      hdoc.Load(new Uri(System.IO.Path.Combine(fileDir, "Tag HTML 001.xml")));
      string raw = hdoc.ToString();
      string xml = hdoc.ToXml();
      // There must be exactly six input elements. Fewer would mean the recovery of malformed
      // attributes dropped or merged tags differently.
      Assert.IsTrue(6 == hdoc.SelectElements(".//input").Count());
      // XPath positions are one-based and counted among FORM's input children, so input[1] is the
      // first input. Each check ties one position to one attribute, so a reordered, dropped or
      // merged tag fails the matching line.
      Assert.IsNotNull(hdoc.SelectElement("FORM/input[1][@name = 'button']"));
      // The second input is identified by its type attribute instead of its name.
      Assert.IsNotNull(hdoc.SelectElement("FORM/input[2][@type = 'button']"));
      Assert.IsNotNull(hdoc.SelectElement("FORM/input[3][@name = 'button']"));
      // The name value contains "/" and "=", so these characters must stay inside the quoted value
      // rather than end the tag or start a new attribute.
      Assert.IsNotNull(hdoc.SelectElement("FORM/input[4][@name = 'but/=ton']"));
      // The attribute "on" has no value but must still exist on the element.
      Assert.IsNotNull(hdoc.SelectElement(@"FORM/input[5][@type = 'button' and @on]"));
      // This predicate only needs a name attribute to exist. Its exact text is compared two lines
      // below.
      SElement last = hdoc.SelectElement("FORM/input[6][@name]");
      // The explicit string cast that follows reads the attribute's value. It runs only after this
      // line has shown that the sixth input exists.
      Assert.IsNotNull(last);
      // The sixth input's name attribute is expected to absorb the text up to the next quote,
      // including the newline and the start of the following tag. This pins how a bad quote in the
      // tag HTML sample is recovered.
      Assert.AreEqual<string>("button />\n  <input type=", (string)last.Attribute("name"));
    }

    [TestMethod()]
    public void ReadBadAttribute()
    {
      // The document gets no schema. DtdDisabled is set once before the first Load and stays set
      // for the second.
      SgmlDocument sgml = new SgmlDocument();
      sgml.ValidatorBehavior.DtdDisabled = true;
      // The unquoted attribute value contains slashes and spaces. Loading it must not throw, with
      // or without quotes.
      System.IO.MemoryStream stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("<sgml attr=-//TEST//TEST SGML//EN>"));
      // This is the Stream overload of Load. It reads the UTF-8 bytes produced by GetBytes above.
      sgml.Load(stream);
      // ToString has to succeed on the first result before the same document is loaded again.
      string raw = sgml.ToString();
      // The same document object is loaded again, so a second Load on an already loaded document
      // must also not throw.
      stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("<sgml attr='-//TEST//TEST SGML//EN'>"));
      // Only the quoting differs from the first input, so both forms of the value pass through one
      // document object.
      sgml.Load(stream);
      // Neither serialized string is compared, so the test asserts only that each Load and
      // ToString call completes.
      raw = sgml.ToString();
    }

    [TestMethod()]
    public void ReadSpecialEntity()
    {
      // DtdDisabled is not set here, unlike the neighbouring HTML tests.
      SgmlDocument sgml = new SgmlDocument();
      // The text includes a numeric character reference in the surrogate range. The test only
      // requires that Load and ToString complete without throwing.
      System.IO.MemoryStream stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes("I have some 'bad' behavior with SGMLReader not being able to parse a html description that contains special entities (more specifically in this case it is &quot;&#56256;&quot;)."));
      // The character reference sits between two &quot; references in plain text, with no
      // enclosing tag around the sentence.
      sgml.Load(stream);
      // The serialized result is not compared with anything.
      string raw = sgml.ToString();
    }
    
    [TestMethod()]
    public void ReadDoctypeTags()
    {
      SgmlDocument doc = new SgmlDocument();
      doc.ValidatorBehavior.DtdDisabled = true;
      // The second HTML tag sample goes through Load, ToString and ToXml with no assertion. The
      // test fails only if one of these calls throws.
      doc.Load(new Uri(System.IO.Path.Combine(fileDir, "Tag HTML 002.xml")));
      string raw = doc.ToString();
      string xml = doc.ToXml();
    }

    [TestMethod()]
    public void ReadDoctypeWithSubsetTags()
    {
      SgmlDocument doc = new SgmlDocument();
      doc.ValidatorBehavior.DtdDisabled = true;
      // Same pattern as ReadDoctypeTags, using the third HTML tag sample.
      doc.Load(new Uri(System.IO.Path.Combine(fileDir, "Tag HTML 003.xml")));
      string raw = doc.ToString();
      string xml = doc.ToXml();
    }

    [TestMethod()]
    public void ReadAnthology001()
    {
      // Every anthology test loads Anthology.dtd with ANTHOLOGY as the document element name.
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Anthology.dtd")), "ANTHOLOGY");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(new Uri(System.IO.Path.Combine("file://", fileDir, "Validator Anthology 001.xml")));
      string raw = doc.ToString();
      // VerifyAnthology reads the repaired poems. raw is produced only so that ToString runs on
      // the tree first.
      VerifyAnthology(doc);
    }

    [TestMethod()]
    public void ReadAnthology002()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Anthology.dtd")), "ANTHOLOGY");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Samples 002 to 005 and 008 run the same load-and-verify sequence as 001, and only the
      // sample file changes.
      doc.Load(new Uri(System.IO.Path.Combine("file://", fileDir, "Validator Anthology 002.xml")));
      string raw = doc.ToString();
      VerifyAnthology(doc);
    }

    [TestMethod()]
    public void ReadAnthology003()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Anthology.dtd")), "ANTHOLOGY");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(new Uri(System.IO.Path.Combine("file://", fileDir, "Validator Anthology 003.xml")));
      string raw = doc.ToString();
      VerifyAnthology(doc);
    }

    [TestMethod()]
    public void ReadAnthology004()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Anthology.dtd")), "ANTHOLOGY");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(new Uri(System.IO.Path.Combine("file://", fileDir, "Validator Anthology 004.xml")));
      string raw = doc.ToString();
      VerifyAnthology(doc);
    }

    [TestMethod()]
    public void ReadAnthology005()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Anthology.dtd")), "ANTHOLOGY");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(new Uri(System.IO.Path.Combine("file://", fileDir, "Validator Anthology 005.xml")));
      string raw = doc.ToString();
      VerifyAnthology(doc);
    }

    [TestMethod()]
    public void ReadAnthology006()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Anthology.dtd")), "ANTHOLOGY");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(new Uri(System.IO.Path.Combine("file://", fileDir, "Validator Anthology 006.xml")));
      string raw = doc.ToString();
      // Among the anthology tests, only this one also calls ToXml.
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      // .//poem picks the first poem at any depth, and only that poem goes through the matcher.
      // VerifyAnthology below walks every poem under anthology.
      Engine.Sgml.SElement poem = doc.SelectElement(".//poem");
      Assert.IsNotNull(poem);
      // Each returned Capture has an EndIndex into the poem's child nodes and an Entity whose
      // Match type is checked below.
      IList<Capture> matches = matcher.Match(poem);
      // The last capture's EndIndex must equal the index of the poem's final child, so the
      // captures span every child node. Example: 7 children means the last EndIndex must be 6.
      // Last() throws if the matcher returns no captures, which also fails the test.
      Assert.IsTrue(matches.Last().EndIndex + 1 == poem.Nodes.Count);
      // Coverage alone is not enough: every capture must also be a valid match against the
      // declared model.
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));

      // The structural walk runs after the matcher checks, on the same repaired tree.
      VerifyAnthology(doc);
    }

    [TestMethod()]
    public void ReadAnthology007()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Anthology.dtd")), "ANTHOLOGY");
      // The parameterless constructor leaves the schema to be passed to Load below.
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument();
      // Here the schema is passed to Load instead of the constructor. The same anthology checks
      // must hold for both ways of supplying it.
      doc.Load(new Uri(System.IO.Path.Combine("file://", fileDir, "Validator Anthology 007.xml")), schema);
      string raw = doc.ToString();
      VerifyAnthology(doc);
    }

    [TestMethod()]
    public void ReadAnthology008()
    {
      DtdSchema schema = DtdSchema.Load(new Uri(System.IO.Path.Combine(schemaDir, "Anthology.dtd")), "ANTHOLOGY");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Sample 008 gets no checks beyond VerifyAnthology.
      doc.Load(new Uri(System.IO.Path.Combine("file://", fileDir, "Validator Anthology 008.xml")));
      string raw = doc.ToString();
      VerifyAnthology(doc);
    }

    /// <summary>
    /// Walks each poem's children as a small state machine over the expected content model: an
    /// optional title and comments, then either a run of exactly three lines, or stanzas and
    /// refrains in alternation. A branch that reaches "break" ends the check for that poem;
    /// "continue" re-enters the loop at the node just reached. Any other element name fails the
    /// test.
    /// </summary>
    private static void VerifyAnthology(SgmlDocument doc)
    {
      // Only poems that are direct children of anthology are walked. If the selection is empty,
      // the loop runs zero times and the method passes without asserting anything.
      IEnumerable<SElement> nodes = doc.SelectElements("anthology/poem");
      foreach (SElement element in nodes)
      {
        // A poem with no children fails here, because the content model requires at least one line
        // or stanza.
        SObject current = element.FirstNode;
        Assert.IsNotNull(current);
        // Example: title, comment, stanza. The title branch moves to the comment and continues.
        // The comment branch skips to the stanza and continues. The stanza branch then finds no
        // next node and breaks.
        do
        {
          // Once a line is seen, every following sibling must also be a line. The count starts at
          // 1 for this node, so the three-line rule means this node plus exactly two more.
          if (current.LocalName.Equals("line", StringComparison.OrdinalIgnoreCase))
          {
            int count = 1;
            current = current.NextNode;
            while (current != null)
            {
              // Any other node after a line fails here, before count is compared, so a run of
              // lines must reach the end of the poem.
              Assert.IsTrue(current.LocalName.Equals("line", StringComparison.OrdinalIgnoreCase));
              current = current.NextNode;
              ++count;
            }
            // Example: line, line, line gives count 3 and passes. Four lines, or a line followed
            // by anything else, fails.
            Assert.IsTrue(count == 3);
          }
          else if (current.LocalName == "refrain")
          {
            // refrain and title are compared case-sensitively with ==, while line and stanza
            // ignore case. A refrain must be followed by a node, and that node must be a stanza.
            current = current.NextNode;
            Assert.IsNotNull(current);
            Assert.IsTrue(current.LocalName.Equals("stanza", StringComparison.OrdinalIgnoreCase));
            current = current.NextNode;
            // Example: refrain, stanza with nothing after fails here because current is null. The
            // refrain form needs at least a third node.
            Assert.IsNotNull(current);
            // After refrain and stanza, a second stanza opens a run of one or more stanzas. The
            // inner loop stops at the first node that is not a stanza, or at the end of the
            // children.
            if (current.LocalName.Equals("stanza", StringComparison.OrdinalIgnoreCase))
            {
              // This is the fourth node, and it must exist, so refrain, stanza, stanza with
              // nothing after fails here.
              current = current.NextNode;
              Assert.IsNotNull(current);
              // Example: refrain, stanza, stanza, refrain. The fourth node is a refrain, so the
              // inner loop is skipped and the check after it accepts the refrain.
              if (current.LocalName.Equals("stanza", StringComparison.OrdinalIgnoreCase))
              {
                // The first pass asserts a node already known to be a stanza and then advances.
                // The loop keeps going while the next node is also a stanza.
                do
                {
                  Assert.IsTrue(current.LocalName.Equals("stanza", StringComparison.OrdinalIgnoreCase));
                  current = current.NextNode;
                }
                while (current != null && current.LocalName.Equals("stanza", StringComparison.OrdinalIgnoreCase));
              }

              // Only a refrain may close the run of stanzas. Reaching the end of the children
              // directly is also accepted.
              if (current != null)
                Assert.IsTrue(current.LocalName.Equals("refrain", StringComparison.OrdinalIgnoreCase));
            }
            else if (current.LocalName == "refrain")
            {
              // Example: refrain, stanza, refrain, stanza. This fourth node must exist and be a
              // stanza, and then the branch breaks.
              current = current.NextNode;
              Assert.IsNotNull(current);
              Assert.IsTrue(current.LocalName.Equals("stanza", StringComparison.OrdinalIgnoreCase));
            }
            else
            {
              // After refrain and stanza, only a stanza or a refrain may come next.
              Assert.Fail();
            }
          }
          else if (current.LocalName.Equals("stanza", StringComparison.OrdinalIgnoreCase))
          {
            // A poem that starts with a stanza either holds that stanza alone or continues with
            // refrain, stanza, refrain.
            current = current.NextNode;
            if (current == null)
            {
              // A single stanza is a complete poem body, so the walk stops here.
              break;
            }
            // Example: stanza, refrain, stanza, refrain passes. Stanza, refrain with nothing after
            // fails at the IsNotNull two lines below.
            Assert.IsTrue(current.LocalName == "refrain");
            current = current.NextNode;
            Assert.IsNotNull(current);
            Assert.IsTrue(current.LocalName.Equals("stanza", StringComparison.OrdinalIgnoreCase));
            current = current.NextNode;
            Assert.IsNotNull(current);
            // After this fourth node the branch breaks, so the stanza form is checked only against
            // the pattern stanza, refrain, stanza, refrain at the start of the poem.
            Assert.IsTrue(current.LocalName == "refrain");
          }
          else if (current.LocalName == "title")
          {
            // A title must not be the last child. The node after it is examined from the top of
            // the loop, so a second title in a row would also be accepted.
            current = current.NextNode;
            Assert.IsNotNull(current);
            continue;
          }
          else if (current.NodeType == SgmlNodeType.Comment)
          {
            // Comments are skipped one after another. The node after the last comment is then
            // examined from the top of the loop.
            current = current.NextNode;
            while (current != null && current.NodeType == SgmlNodeType.Comment)
            {
              current = current.NextNode;
            }
            // When comments run to the end of the poem, control falls through to the break below
            // and the poem passes.
            if (current != null)
            {
              continue;
            }
          }
          else
          {
            // Every node kind not handled above, including text, counts as a content-model
            // violation.
            Assert.Fail("The element '{0}' does't correspond to the content model.", current.LocalName);
          }
          // Every branch that does not "continue" ends the check for this poem here.
          break;
        }
        while (true);
      }
    }

    [TestMethod()]
    public void ReadTable001()
    {
      // No schema is given and DtdDisabled is not set, so the built-in schema places the table
      // under HTML/BODY, which is the path VerifyTable selects.
      SgmlDocument doc = new  SgmlDocument();
      // ResolveFileUrl builds the Uri from fileDir, so MyTestInitialize must have run before this
      // line.
      doc.Load(ResolveFileUrl("Validator Table 001.xml"));
      string raw = doc.ToString();
      // All table structure checks for this sample live in VerifyTable.
      VerifyTable(doc);
    }

    [TestMethod()]
    public void ReadTable002()
    {
      SgmlDocument doc = new SgmlDocument();
      // Samples 002 to 007 run the same sequence as 001 against VerifyTable.
      doc.Load(ResolveFileUrl("Validator Table 002.xml"));
      string raw = doc.ToString();
      VerifyTable(doc);
    }

    [TestMethod()]
    public void ReadTable003()
    {
      SgmlDocument doc = new SgmlDocument();
      doc.Load(ResolveFileUrl("Validator Table 003.xml"));
      string raw = doc.ToString();
      VerifyTable(doc);
    }

    [TestMethod()]
    public void ReadTable004()
    {
      SgmlDocument doc = new  SgmlDocument();
      // Only the sample file differs from the neighbouring table tests.
      doc.Load(ResolveFileUrl("Validator Table 004.xml"));
      string raw = doc.ToString();
      VerifyTable(doc);
    }

    [TestMethod()]
    public void ReadTable005()
    {
      SgmlDocument doc = new SgmlDocument();
      doc.Load(ResolveFileUrl("Validator Table 005.xml"));
      string raw = doc.ToString();
      VerifyTable(doc);
    }

    [TestMethod()]
    public void ReadTable006()
    {
      SgmlDocument doc = new SgmlDocument();
      doc.Load(ResolveFileUrl("Validator Table 006.xml"));
      string raw = doc.ToString();
      VerifyTable(doc);
    }

    [TestMethod()]
    public void ReadTable007()
    {
      SgmlDocument doc = new SgmlDocument();
      doc.Load(ResolveFileUrl("Validator Table 007.xml"));
      string raw = doc.ToString();
      VerifyTable(doc);
    }

    [TestMethod()]
    public void ReadTable008()
    {
      SgmlDocument doc = new SgmlDocument();
      doc.Load(ResolveFileUrl("Validator Table 008.xml"));
      string raw = doc.ToString();
      // The path spells TBODY in upper case but table and tr in lower case. The repair tests below
      // expect the same spelling in ToString output for a TBODY inserted inside a source table.
      Engine.Sgml.SElement row = doc.SelectElement("HTML/BODY/table/TBODY/tr");
      Assert.IsNotNull(row);
      // The row must hold exactly two cells, the first being th. The body must hold only the
      // table, so no stray content may be moved out beside it.
      Assert.IsTrue(row.Elements().Count() == 2);
      Assert.IsTrue(row.Elements().ElementAt(0).LocalName == "th");
      // Elements() ignores text nodes, so text left beside the table in BODY would not fail this
      // count.
      Assert.IsTrue(doc.SelectElement("HTML/BODY").Elements().Count() == 1);
    }

    [TestMethod()]
    public void ReadTable009()
    {
      SgmlDocument doc = new SgmlDocument();
      doc.Load(ResolveFileUrl("Validator Table 009.xml"));
      string raw = doc.ToString();
      // The table is read at the fixed path HTML/BODY/table, so the built-in schema must have
      // placed HTML and BODY around it.
      Engine.Sgml.SElement table = doc.SelectElement("HTML/BODY/table");

      Assert.IsNotNull(table);
      ModelMatcher matcher = new ModelMatcher();
      // The matcher runs on the table itself, so its captures describe only the table's own child
      // nodes.
      IList<Capture> matches = matcher.Match(table);
      // Validity is checked only for the table's own children. Unlike most tests here, the
      // captures are not required to reach the last child.
      Assert.IsTrue(matches.All(m => m.Entity.Match.Type == AccordanceTypes.Full));

      Assert.IsNotNull(table);
      // The table must be the only element in BODY after repair.
      Assert.IsTrue(doc.SelectElement("HTML/BODY").Elements().Count() == 1);
    }

    [TestMethod()]
    public void BuildEmptyTable()
    {
      // The table moved out of I into BODY is empty: its required content is built, and nothing
      // for the (COL*|COLGROUP*) choice, which demands nothing.
      SgmlDocument doc = new SgmlDocument();
      // The StringReader overload reads the markup directly. Neither tag is closed, so the repair
      // has to close both.
      doc.Load(new System.IO.StringReader("<i><table>"));
      // No row appears in the input, so this upper-case TR can only be the row built by the repair
      // inside the built TBODY.
      Assert.IsNotNull(doc.SelectElement("HTML/BODY/table/TBODY/TR"));
      // Nodes counts every kind of child, so a count of 1 means the table holds TBODY and nothing
      // else: no text and no extra element was added.
      Assert.AreEqual(1, doc.SelectElement("HTML/BODY/table").Nodes.Count);
    }

    [TestMethod()]
    public void KeepEmptyTextElementsEmpty()
    {
      // #PCDATA matches no characters too, so empty TITLE and OPTION get no text built.
      SgmlDocument doc = new SgmlDocument();
      // Both elements are closed in the source with nothing between their tags.
      doc.Load(new System.IO.StringReader("<title></title><select><option></option></select>"));
      // The built-in schema places title under HTML/HEAD and select under HTML/BODY. A null
      // FirstNode means no child of any kind, not even empty text.
      Assert.IsNull(doc.SelectElement("HTML/HEAD/title").FirstNode);
      Assert.IsNull(doc.SelectElement("HTML/BODY/select/option").FirstNode);
    }

    [TestMethod()]
    public void MergeTextBeforeTheFirstCapture()
    {
      // The text no sequence of the repeated choice takes is placed at the start of a match.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("x5uwdph5.3te.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // None of the opened elements is closed, and each of the two text runs is followed by a
      // comment.
      doc.Load(new System.IO.StringReader("<ELEMENT><ELEMENT_2><ELEMENT_4></ELEMENT_4>x16<!-- c -->x18<!-- c -->"));
      // The source nests ELEMENT_4 inside ELEMENT_2, yet after repair it must be a direct child of
      // ELEMENT.
      Assert.IsNotNull(doc.SelectElement("ELEMENT/ELEMENT_4"));
    }

    [TestMethod()]
    public void KeepContentAfterAnEndTagOutside()
    {
      // An element closed by its own end tag takes nothing that is written after it.
      string[,] cases = {
        { "<h2>c</h2>d", "<HTML><BODY><h2>c</h2>d</BODY></HTML>" },
        { "<div>a</div>b", "<HTML><BODY><div>a</div>b</BODY></HTML>" },
        { "<title>x</title><b>bold</b> normal", "<HTML><HEAD><title>x</title></HEAD><BODY><b>bold</b> normal</BODY></HTML>" },
        { "<p>a<p>b<h2>c</h2>d", "<HTML><BODY><p>a</p><p>b</p><h2>c</h2>d</BODY></HTML>" } };
      // Example for the last row: the second p start tag closes the first p, the h2 start tag
      // closes the second, and the text d stays in BODY after the h2 end tag.
      AssertRepaired(cases);
    }

    /// <summary>
    /// Loads each first column with the built-in schema and compares the repair with the second.
    /// </summary>
    private static void AssertRepaired(string[,] cases)
    {
      // GetLength(0) is the number of rows. Column 0 holds the input and column 1 the expected
      // serialization.
      for (int i = 0; i < cases.GetLength(0); i++)
      {
        // A new document per row keeps one case's tree from affecting the next.
        SgmlDocument doc = new SgmlDocument();
        doc.Load(new System.IO.StringReader(cases[i, 0]));
        // The comparison is exact and case-sensitive. Names added by the repair, such as HTML,
        // BODY and TBODY, must come out in upper case, while names from the source keep their
        // spelling. Example: "<h2>c</h2>d" must give "<HTML><BODY><h2>c</h2>d</BODY></HTML>".
        Assert.AreEqual(cases[i, 1], doc.ToString(true));
      }
    }

    [TestMethod()]
    public void KeepOneBodyAfterAStrayElementInHead()
    {
      // The P lifted out of HEAD stays under the root, so the BODY start tag is not nested in it.
      SgmlDocument doc = new SgmlDocument();
      // HTML, HEAD and BODY appear in the source here, so their upper-case spelling in the
      // expected string comes from the input itself.
      doc.Load(new System.IO.StringReader("<HTML><HEAD><TITLE>t</TITLE><P>early para</HEAD><BODY>b</BODY></HTML>"));
      // Example: the P written inside HEAD ends up after the text b in the single BODY, and HEAD
      // keeps only TITLE.
      Assert.AreEqual("<HTML><HEAD><TITLE>t</TITLE></HEAD><BODY>b<P>early para</P></BODY></HTML>", doc.ToString(true));
    }

    [TestMethod()]
    public void KeepInclusionsOfAnAncestor()
    {
      // BODY's +(INS|DEL) holds inside every element in it, but not in an EMPTY one, and not
      // where an exclusion (TITLE's -(SCRIPT|...)) keeps the name out.
      string head = "<html><head><title>t</title></head><body>";
      // The first three rows share the head prefix and expect their input back unchanged apart
      // from a closed li. The last three rows supply their own markup.
      string[,] cases = {
        { head + "<p>Price: <del>10</del> 8</p></body></html>", head + "<p>Price: <del>10</del> 8</p></body></html>" },
        { head + "<ul><li>a <ins>new</ins> b</ul></body></html>", head + "<ul><li>a <ins>new</ins> b</li></ul></body></html>" },
        { head + "<p>a <b>b <del>c</del> d</b> e</p></body></html>", head + "<p>a <b>b <del>c</del> d</b> e</p></body></html>" },
        { "<p>x<del>b</del>y", "<HTML><BODY><p>x</p><del>b</del>y</BODY></HTML>" },
        { "<pre><br><p>a<ins>b</ins>", "<HTML><BODY><pre><br/></pre><p>a</p><ins>b</ins></BODY></HTML>" },
        { "<html><head><title>a<script>x</script></title></head><body>b</body></html>",
          "<html><head><title>a</title><script>x</script></head><body>b</body></html>" } };
      // In the fourth row no BODY is written, so p is closed before del, and del and the text y
      // land in BODY after p. In the last row script cannot stay inside title, so it follows title
      // within HEAD.
      AssertRepaired(cases);
    }

    [TestMethod()]
    public void KeepContentWrittenWithoutBodyInOrder()
    {
      // A top-level element whose end tag may be omitted is closed by a start tag it cannot hold,
      // and an undeclared element goes into BODY along with the elements around it.
      string[,] cases = {
        { "<p>a<div>x</div>b", "<HTML><BODY><p>a</p><div>x</div>b</BODY></HTML>" },
        { "<h1>T</h1><p>a<div>x</div>b", "<HTML><BODY><h1>T</h1><p>a</p><div>x</div>b</BODY></HTML>" },
        { "<p>a<table><tr><td>x</table>b", "<HTML><BODY><p>a</p><table><TBODY><tr><td>x</td></tr></TBODY></table>b</BODY></HTML>" },
        { "<title>Two</title><p>dup<table><tr><td>x</table><blink>gone?</blink><p>last",
          "<HTML><HEAD><title>Two</title></HEAD><BODY><p>dup</p><table><TBODY><tr><td>x</td></tr></TBODY></table><blink>gone?</blink><p>last</p></BODY></HTML>" },
        { "<h1>x</h1><section><p>a</p></section><p>b", "<HTML><BODY><h1>x</h1><section><p>a</p></section><p>b</p></BODY></HTML>" },
        { "<html><head><title>t</title></head><header>top</header><p>b</p></html>",
          "<html><head><title>t</title></head><BODY><header>top</header><p>b</p></BODY></html>" } };
      // Example from the fourth row: title goes to HEAD, the table start tag closes p, an inserted
      // TBODY wraps tr, and the undeclared blink stays in BODY between the table and the last p.
      // In the last row the source html stays lower case while the inserted BODY is upper case.
      AssertRepaired(cases);
    }

    [TestMethod()]
    public void ReadTable0010()
    {
      SgmlDocument doc = new SgmlDocument();
      // Samples 0010 to 0013 are only loaded and serialized and do not go through VerifyTable.
      doc.Load(ResolveFileUrl("Validator Table 0010.xml"));
      string raw = doc.ToString();
    }

    [TestMethod()]
    public void ReadTable0011()
    {
      SgmlDocument doc = new SgmlDocument();
      // No assertion: the test fails only if Load or ToString throws.
      doc.Load(ResolveFileUrl("Validator Table 0011.xml"));
      string raw = doc.ToString();
    }

    [TestMethod()]
    public void ReadTable0012()
    {
      SgmlDocument doc = new SgmlDocument();
      // Same load-only check as ReadTable0010, on the next sample.
      doc.Load(ResolveFileUrl("Validator Table 0012.xml"));
      string raw = doc.ToString();
    }

    [TestMethod()]
    public void ReadTable0013()
    {
      SgmlDocument doc = new SgmlDocument();
      // Same load-only check, on the last of the four samples.
      doc.Load(ResolveFileUrl("Validator Table 0013.xml"));
      string raw = doc.ToString();
    }

    /// <summary>
    /// The samples must repair to a single table. Its first child node, not only its first element,
    /// must be caption, so no text or comment may precede it. col, tfoot and two tbody elements
    /// must follow at element positions 1 to 4.
    /// </summary>
    private static void VerifyTable(SgmlDocument doc)
    {
      // The path requires the repair to place the table directly under HTML/BODY.
      IEnumerable<SElement> nodes = doc.SelectElements("HTML/BODY/table");
      // Exactly one table must result, so a sample repaired into two tables fails here.
      Assert.IsTrue(nodes.Count() == 1);
      foreach (SElement element in nodes)
      {
        // FirstNode is null for an empty table, which makes this line throw instead of assert.
        Assert.IsTrue(element.FirstNode.LocalName == "caption");
        // ElementAt counts elements only. Index 0 is the caption found through FirstNode above, so
        // col must be the second element.
        Assert.IsTrue(element.Elements().ElementAt(1).LocalName == "col");
        Assert.IsTrue(element.Elements().ElementAt(2).LocalName == "tfoot");
        Assert.IsTrue(element.Elements().ElementAt(3).LocalName == "tbody");
        // ElementAt(4) needs at least five elements. Anything after the second tbody is not
        // checked.
        Assert.IsTrue(element.Elements().ElementAt(4).LocalName == "tbody");
      }
    }

    [TestMethod()]
    public void ReadContentModel001()
    {
      // ContentModelFixture.dtd is read with fixture as the document element name, which is the
      // element the checks below select.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("ContentModelFixture.dtd"), "fixture");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // The document is resolved under fileDir and the DTD under schemaDir, each through its own
      // helper.
      doc.Load(ResolveFileUrl("Validator Content Model 001.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();
      SElement element = doc.SelectElement("fixture");
      Assert.IsNotNull(element);
      // First and Last check the ends of the repaired child list, and ElementAt(1) and
      // ElementAt(2) check the middle. A fifth element between nick and code would still pass.
      Assert.IsTrue(element.Elements().First().LocalName == "middleName");
      Assert.IsTrue(element.Elements().ElementAt(1).LocalName == "middleInitial");
      Assert.IsTrue(element.Elements().ElementAt(2).LocalName == "nick");
      Assert.IsTrue(element.Elements().Last().LocalName == "code");
    }

    [TestMethod()]
    public void ReadContentModel002()
    {
      // Schema Example 001.dtd is read with ELEMENT as the document element name.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("Schema Example 001.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("Validator Content Model 002.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      // Nodes includes non-element nodes, so these checks also require that no text or comment
      // sits between the four elements. The same two names must alternate twice.
      Assert.IsTrue(element.Nodes.First().LocalName == "ELEMENT_3");
      Assert.IsTrue(element.Nodes.ElementAt(1).LocalName == "ELEMENT_4");
      Assert.IsTrue(element.Nodes.ElementAt(2).LocalName == "ELEMENT_3");
      Assert.IsTrue(element.Nodes.Last().LocalName == "ELEMENT_4");
    }

    [TestMethod()]
    public void ReadContentModel003()
    {
      // Unlike most content-model tests below, the DTD and the document here do not share a base
      // name.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("ContextSchema001.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("ContextDocument001.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();
      // Writes the serialized document to the debug output when a debugger is attached. This has
      // no effect on the assertions.
      System.Diagnostics.Debug.Print(raw);
      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      // Match runs on the selected ELEMENT, so its captures index ELEMENT's child nodes.
      IList<Capture> matches = matcher.Match(element);
      // Every capture must be a valid match, and the check on the next line requires the captures
      // to reach the last child. Together these mean the repaired element fully matches its
      // content model with nothing left over.
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      // EndIndex is zero-based, so adding 1 compares it against the child count. Example: 4
      // children need a last EndIndex of 3.
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel004()
    {
      // Same checks as ReadContentModel003, using the second pair of context samples.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("ContextSchema002.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("ContextDocument002.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      // All returns true on an empty capture list, so this line alone would accept an element with
      // no captures. The Last() call on the next line throws in that case.
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      // Example: with 5 child nodes the last capture must end at index 4. Ending at 3 would leave
      // the fifth child outside every capture.
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel005()
    {
      // Here the DTD and the document share one base name, differing only in their extension.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("gkmmehqg.2st.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("gkmmehqg.2st.xml"));
      string raw = doc.ToString();
      // Serialization runs before the matcher, so a tree that cannot be written out fails before
      // any content-model check.
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      // A null means no ELEMENT was found as a child of the document, and the matcher never runs.
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel006()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("akgobzek.4ga.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same sequence as ReadContentModel005, on its own DTD and document pair.
      doc.Load(ResolveFileUrl("akgobzek.4ga.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel007()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("gtiw4a3e.hsz.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same sequence again, with a different pair sharing one base name.
      doc.Load(ResolveFileUrl("gtiw4a3e.hsz.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel008()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("rdonjvtf.qnr.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // The ELEMENT selection and both matcher checks are the same as in the tests above.
      doc.Load(ResolveFileUrl("rdonjvtf.qnr.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel009()
    {
      // This DTD is also used by MergeTextBeforeTheFirstCapture.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("x5uwdph5.3te.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("x5uwdph5.3te.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel010()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("zdvqncnw.wn3.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // A separate DTD and document pair, checked for Full captures and full coverage.
      doc.Load(ResolveFileUrl("zdvqncnw.wn3.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel011()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("oqyetwx5.u4m.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("oqyetwx5.u4m.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel012()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("2h2l3gki.ald.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("2h2l3gki.ald.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel013()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("4ltswnu4.zo2.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("4ltswnu4.zo2.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel014()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("wqmwptti.dyu.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("wqmwptti.dyu.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel015()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("pixol3fs.lnw.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("pixol3fs.lnw.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }
    
    [TestMethod()]
    public void ReadContentModel016()
    {
      // ReadContentModel016 to 025 all load this DTD, each with a different document.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("3hn3qpgn.20k.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel017()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // The document name differs from the DTD's base name. It is the second document checked
      // against 3hn3qpgn.20k.dtd.
      doc.Load(ResolveFileUrl("3ag4nlkg.nvf.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel018()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Another document against 3hn3qpgn.20k.dtd, with the same checks as ReadContentModel016.
      doc.Load(ResolveFileUrl("mnmjwazo.kxw.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel019()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Another document against the same DTD, with the same ELEMENT selection and matcher checks.
      doc.Load(ResolveFileUrl("ossh4l1g.m4i.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel020()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Another document against 3hn3qpgn.20k.dtd.
      doc.Load(ResolveFileUrl("c3jmrmjz.gbl.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel021()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Another document against 3hn3qpgn.20k.dtd.
      doc.Load(ResolveFileUrl("wv4qwxdx.vdl.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel022()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Another document against 3hn3qpgn.20k.dtd.
      doc.Load(ResolveFileUrl("up3wqy2a.vpy.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel023()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Another document against 3hn3qpgn.20k.dtd.
      doc.Load(ResolveFileUrl("uxbfgknh.rkd.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel024()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Another document against 3hn3qpgn.20k.dtd.
      doc.Load(ResolveFileUrl("2wuka3c1.rbm.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel025()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3hn3qpgn.20k.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // The last of the documents checked against 3hn3qpgn.20k.dtd.
      doc.Load(ResolveFileUrl("e30m3a2c.rp2.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel026()
    {
      // The DTD and the document share a base name again from here on.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("haybzais.mri.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("haybzais.mri.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel027()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("rro1qeod.yfg.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("rro1qeod.yfg.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadContentModel028()
    {
      // This DTD is loaded with TABLE as the document element, so the check below selects TABLE
      // instead of ELEMENT.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("4hp5jkbv.ani.dtd"), "TABLE");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("4hp5jkbv.ani.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      // TABLE is selected here because it is the document element name given to DtdSchema.Load
      // above.
      SElement element = doc.SelectElement("TABLE");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme001()
    {
      // The ReadDocumentBasedOnScheme tests repeat the content-model pattern: they load a DTD and
      // document pair, then require Full captures that reach the last child of ELEMENT.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("4eayhof5.bas.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("4eayhof5.bas.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme002()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("bzkd4ku2.cn1.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // The document shares the DTD's base name, with .xml in place of .dtd.
      doc.Load(ResolveFileUrl("bzkd4ku2.cn1.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      // Every capture on ELEMENT must be Full.
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme003()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("ozr4zb3r.hf5.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("ozr4zb3r.hf5.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme004()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("2f5t4f3f.air.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("2f5t4f3f.air.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme005()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3d0pidkn.iqx.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("3d0pidkn.iqx.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme006()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("q2nja1jl.nda.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("q2nja1jl.nda.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme007()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("zoyedzjl.404.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("zoyedzjl.404.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme008()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("zlf3ua53.fpi.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("zlf3ua53.fpi.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme009()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("5wsyiskp.xkg.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("5wsyiskp.xkg.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme010()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("jeujcvdx.zak.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("jeujcvdx.zak.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }
    
    [TestMethod()]
    public void ReadDocumentBasedOnScheme011()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("3me2d20g.f55.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("3me2d20g.f55.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme012()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("jaulvekm.fwm.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("jaulvekm.fwm.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme013()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("emcz0nke.ifs.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("emcz0nke.ifs.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme014()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("xhnpubj0.qsv.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("xhnpubj0.qsv.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme015()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("sblmnrqy.b1p.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("sblmnrqy.b1p.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme016()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("fo0epfo4.vwu.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("fo0epfo4.vwu.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme017()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("qypzaeok.rkk.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("qypzaeok.rkk.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme018()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("v3ctmax1.r2n.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("v3ctmax1.r2n.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme019()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("uxawx4z5.5fg.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("uxawx4z5.5fg.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme020()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("z2h32xmb.s2h.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("z2h32xmb.s2h.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme021()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("ma0lm0kz.3gc.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("ma0lm0kz.3gc.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme022()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("wll2xiqu.ga4.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("wll2xiqu.ga4.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme023()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("vymjhi1f.lgr.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // PrepareTest and RunPreparedTest below use this same pair of files.
      doc.Load(ResolveFileUrl("vymjhi1f.lgr.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }
    
    /// <summary>
    /// This method and the next are not marked as test methods, so the runner never invokes them.
    /// They split construction with the schema from loading, using the same files as
    /// ReadDocumentBasedOnScheme023.
    /// </summary>
    public void PrepareTest(out Engine.Sgml.SgmlDocument document)
    {
      // Same DTD and ELEMENT name as ReadDocumentBasedOnScheme023.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("vymjhi1f.lgr.dtd"), "ELEMENT");
      // The out parameter hands the constructed document to the caller, which can then pass it to
      // RunPreparedTest.
      document = new Engine.Sgml.SgmlDocument(schema);
    }

    /// <summary>
    /// The document must already have been built with a schema, as PrepareTest does. This method
    /// only loads and serializes, and asserts nothing.
    /// </summary>
    public void RunPreparedTest(Engine.Sgml.SgmlDocument document)
    {
      // ResolveFileUrl reads fileDir, so an initializer must have run before this call.
      document.Load(ResolveFileUrl("vymjhi1f.lgr.xml"));
      string raw = document.ToString();
      string xml = document.ToXml();
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme024()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("c1rc4ls1.qp4.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("c1rc4ls1.qp4.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme025()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("l0h4ntk2.xww.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("l0h4ntk2.xww.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme026()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("njzmwbzh.rsi.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("njzmwbzh.rsi.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme027()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("1xxbzwcc.yhz.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("1xxbzwcc.yhz.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme028()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("wd3os5ct.o4f.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("wd3os5ct.o4f.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme029()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("bv31pmbh.nuw.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("bv31pmbh.nuw.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme030()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("r5ahk5hk.ppx.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("r5ahk5hk.ppx.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme031()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("0jagitkc.yyn.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("0jagitkc.yyn.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme032()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("vjgwr2qa.xcr.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("vjgwr2qa.xcr.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme033()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("icpfuytx.icp.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("icpfuytx.icp.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme034()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("x1a5w0ga.0gy.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("x1a5w0ga.0gy.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme035()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("ahvoav1k.bza.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("ahvoav1k.bza.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme036()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("lun5ls42.r1t.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // Same pattern, with its own pair of samples.
      doc.Load(ResolveFileUrl("lun5ls42.r1t.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme037()
    {
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("m3vlunyr.gmn.dtd"), "ELEMENT");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      // The last of the ELEMENT pairs written out in full. Later ones use
      // ReadDocumentBasedOnSchema.
      doc.Load(ResolveFileUrl("m3vlunyr.gmn.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      SElement element = doc.SelectElement("ELEMENT");
      Assert.IsNotNull(element);
      IList<Capture> matches = matcher.Match(element);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == element.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnResumeScheme001()
    {
      // The resume DTDs name "resume" as the document element. The checks apply to the first child
      // of the root rather than to an XPath selection.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("mnjwamol.bg0.dtd"), "resume");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("mnjwamol.bg0.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      IList<Capture> matches = matcher.Match(doc.Root.FirstNode);
      // Full is required for every capture, as in the ELEMENT-based tests.
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      // The matcher runs on the first child of the document root, which is the document element.
      // The coverage check therefore counts that element's children, not the root's.
      Assert.IsTrue(matches.Last().EndIndex + 1 == doc.Root.FirstNode.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnResumeScheme002()
    {
      // Same resume pattern as ReadDocumentBasedOnResumeScheme001, with its own pair of samples.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl("xhvpcpyw.eaq.dtd"), "resume");
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl("xhvpcpyw.eaq.xml"));
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      IList<Capture> matches = matcher.Match(doc.Root.FirstNode);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      Assert.IsTrue(matches.Last().EndIndex + 1 == doc.Root.FirstNode.Nodes.Count);
    }

    [TestMethod()]
    public void ReadDocumentBasedOnAnthologyScheme001()
    {
      // The anthology variant goes through the shared helper, so only schema validity and full
      // coverage are checked, not the poem shape from VerifyAnthology.
      ReadDocumentBasedOnSchema("aq3is54q.anp", "ANTHOLOGY");
    }

    [TestMethod()]
    public void ReadDocumentBasedOnAnthologyScheme002()
    {
      // The second anthology pair, through the same helper and with the same document element
      // name.
      ReadDocumentBasedOnSchema("k35gmc0i.5bs", "ANTHOLOGY");
    }

    [TestMethod()]
    public void ReadDocumentBasedOnScheme042()
    {
      // ELEMENT is passed as the document element name, as in the content-model tests written out
      // in full.
      ReadDocumentBasedOnSchema("0013mufq.kbt", "ELEMENT");
    }

    /// <summary>
    /// Loads "&lt;fileName&gt;.dtd" and "&lt;fileName&gt;.xml" as a pair sharing one base name. The
    /// DTD is read with the given document element name. The test asserts that the first child of
    /// the root fully and validly matches its content model.
    /// </summary>
    public void ReadDocumentBasedOnSchema(string fileName, string rootName)
    {
      // Example: fileName "0013mufq.kbt" gives "0013mufq.kbt.dtd" here and "0013mufq.kbt.xml"
      // below, each resolved through its folder helper.
      DtdSchema schema = DtdSchema.Load(ResolveSchemaUrl(string.Format("{0}.dtd", fileName)), rootName);
      Engine.Sgml.SgmlDocument doc = new Engine.Sgml.SgmlDocument(schema);
      doc.Load(ResolveFileUrl(string.Format("{0}.xml", fileName)));
      // raw and xml are not compared. ToString and ToXml must only complete.
      string raw = doc.ToString();
      string xml = doc.ToXml();

      ModelMatcher matcher = new ModelMatcher();
      // Last() on an empty capture list throws, so an element that yields no captures fails rather
      // than passing vacuously.
      IList<Capture> matches = matcher.Match(doc.Root.FirstNode);
      Assert.IsTrue(matches.All(c => c.Entity.Match.Type == AccordanceTypes.Full));
      // Example: if the document element has 3 child nodes, the last capture must end at index 2.
      Assert.IsTrue(matches.Last().EndIndex + 1 == doc.Root.FirstNode.Nodes.Count);
    }
  }
}
