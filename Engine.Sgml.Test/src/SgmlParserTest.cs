/*
 * Tests drive SgmlParser directly on in-memory strings rather than files. MyClassInitialize builds
 * one document and parser for the whole class, with the DTD disabled and a rule collection holding
 * only EmptyRule. Every test except ReadCDataSectionTest shares them and calls RemoveElements on
 * the root first, so FirstNode and LastNode lookups see only that test's input. CreateStream wraps
 * each literal in an SgmlStream; a test parses it and inspects the nodes, attributes and values
 * produced. Because this state is static, a test that parses several times without clearing gets
 * each new result appended after the earlier ones.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Engine.Dtd;
using Engine.Sgml;
using Engine.Dtd.Schema;
using Engine.Sgml.Validation;
using Engine.Sgml.Validation.Rules;
using Engine.Sgml.Parser;

namespace Engine.Sgml.Test
{
  [TestClass]
  public class SgmlParserTest
  {

    private TestContext testContextInstance;

    /// <summary>
    ///Gets or sets the test context, which provides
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
    /// Static because ClassInitialize is static and runs once; ReadCDataSectionTest declares locals
    /// with these names and uses those instead.
    /// </summary>
    static SgmlParser parser;
    static SgmlDocument document;

    #region Additional test attributes

    /// <summary>
    /// DtdDisabled is set before the parser is built. The rule collection takes the document
    /// schema's Names and gets EmptyRule as its only entry.
    /// </summary>
    [ClassInitialize()]
    public static void MyClassInitialize(TestContext testContext)
    {
      document = new SgmlDocument();
      document.ValidatorBehavior.DtdDisabled = true;
      ValidationRuleCollection syntax = new ValidationRuleCollection(document.Schema.Names);
      syntax.Add(ValidationRuleCollection.EmptyRule);
      parser = new SgmlParser(document, syntax);
    }

    #endregion


    /// <summary>
    ///A test for TraceSource
    ///</summary>
    [TestMethod()]
    public void TraceSourceTest()
    {
      // Clearing the root makes root.LastNode the table parsed below.
      document.Root.RemoveElements();
      // Tracing is raised to All for this parse; the asserts check only the tree.
      document.TraceSource.Switch.Level = SourceLevels.All;
      // The style value has no closing quote before the tag's '>'. The asserts expect a table
      // element with four attributes, the last named FFFFFF with an empty value.
      SgmlStream stream = CreateStream("<table style=\"border-top:solid 1px #FFFFFF;border-left:solid 1px #FFFFFF;><tr>\r\n    <td colspan=2 style=\"border-right:outset 1px #FFFFFF;\">");
      parser.Parse(stream);  
      SElement root = document.Root;
      SElement element = root.LastNode;
      Assert.AreEqual("table", element.LocalName);
      Assert.AreEqual("FFFFFF", (string)element.LastAttribute.Name);
      Assert.AreEqual(element.LastAttribute.Value, "");
      Assert.IsTrue(element.Attributes.Count == 4);
    }


    [TestMethod()]
    public void ReadCDataSectionTest()
    {

      // This test builds its own schema, document and parser, with html as the root name, and
      // leaves the shared static instances untouched.
      DtdSchema dtdSchemaInfo = DtdSchema.Load(new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml1-20020801/xhtml1-strict.dtd"), "html");
      SgmlDocument document = new SgmlDocument(dtdSchemaInfo);
      // Unlike the shared parser, the rule collection takes its Names from the loaded schema
      // rather than from document.Schema.
      ValidationRuleCollection syntax = new ValidationRuleCollection(dtdSchemaInfo.Names);
      syntax.Add(ValidationRuleCollection.EmptyRule);
      SgmlParser parser = new SgmlParser(document, syntax);
      document.TraceSource.Switch.Level = SourceLevels.All;
      // The script body holds tag-like text and a malformed closing tag. The test requires only
      // that both the script and the following div are found by their id attributes.
      SgmlStream stream = CreateStream(@"<script id='script'><name><name><name/></name?></script><div id='div'>TEXT</div>");
      parser.Parse(stream);

      SElement element = document.SelectElement(".//script[@id = 'script']");
      Assert.IsNotNull(element);
      element = document.SelectElement(".//div[@id = 'div']");
      Assert.IsNotNull(element);
    }

    /// <summary>
    ///A test for ReadPInstruction
    ///</summary>
    [TestMethod()]
    public void ReadPInstructionTest()
    {
      // The target of a processing instruction becomes Name. The text after the separating space,
      // up to but not including '?>', becomes Value verbatim with its quotes, and no attributes
      // are created.
      document.Root.RemoveElements();
      SgmlStream stream = CreateStream("<?xml version='1.0' encoding='UTF-8' standalone=\"yes\"?>");
      parser.Parse(stream);  
      SElement root = document.Root;
      SElement element = root.FirstNode;
      Assert.AreEqual((string)element.Name, "xml");
      Assert.AreEqual(element.Value, "version='1.0' encoding='UTF-8' standalone=\"yes\"");
      Assert.IsTrue(element.Attributes.Count == 0);
    }

    /// <summary>
    ///A test for ReadCharacterData
    ///</summary>
    [TestMethod()]
    public void ReadCharacterDataTest()
    {

      document.Root.RemoveElements();
      SElement root = document.Root;
      Context context = parser.Context;
      IElementReader reader = context.Readers[SgmlNodeType.CDataSection];
      // The CDATA markers are preceded by "//" inside script, yet script must end with exactly one
      // child node, of type CDataSection.
      SgmlStream stream = CreateStream("<script>\r\n//<![CDATA[\r\n\r\ndocument.write(&quot;&lt;waka&gt; this is some js generated text.&quot;);\r\n\r\n//]]>//\r\n</script>");
      parser.Parse(stream);  

      SElement element = document.SelectElement(".//script");

      Assert.IsNotNull(element);
      Assert.IsTrue(element.Nodes.Count == 1);
      Assert.IsTrue(element.FirstNode.NodeType == SgmlNodeType.CDataSection);
    }

    [TestMethod()]
    public void ExpandCharacterReferenceTest()
    {
      document.Root.RemoveElements();
      SElement root = document.Root;
      Context context = parser.Context;
      SgmlStream stream;
      // The text node's whole value must equal the asserted string, so none of the trailing '<AF'
      // part is in it.
      stream = CreateStream("&#x06FA99AAAA<AF");
      parser.Parse(stream);
      SElement textNode = document.SelectElement(".//text()");
      Assert.IsNotNull(textNode);
      Assert.AreEqual<string>("&99AAAA", textNode.Value);
      // Each decimal reference encodes one character, e.g. &#116; is 't' and &#032; is a space, so
      // the whole run decodes to the sentence asserted below.
      stream = CreateStream("&#116;&#104;&#105;&#115;&#032;&#105;&#115;&#032;&#115;&#111;&#109;&#101;&#032;&#101;&#110;&#099;&#111;&#100;&#101;&#100;&#032;&#116;&#101;&#120;&#116;&#046;");
      parser.Parse(stream);
      // The second parse appends to the root without clearing it, so its text is the node after
      // the first text node.
      textNode = textNode.NextNode;
      Assert.AreEqual<string>("this is some encoded text.", textNode.Value);
    }

    /// <summary>
    ///A test for ReadStartElement
    ///</summary>
    [TestMethod()]
    public void ReadStartElementTest()
    {
      document.Root.RemoveElements();
      SElement root = document.Root;
      Context context = parser.Context;
      SgmlStream stream;
      #region Element Start (Empty)Tag
      // The event-handler values contain '<', '>' and &quot; inside double quotes; none of these
      // may end a value, so the tag must have exactly three attributes.
      stream = CreateStream(
        "<a  onmouseout=\"return ttlOut()\" onmousemove=\"return ttlOver(event,'<b>Дмитрий Колдун</b>" +
        "  - победитель телепроекта &quot;Фабрика звезд-6&quot;, финалист международного конкурса &quot;Евровидение 2007&quot;" +
        "')\" href=\"http://r.mail.ru/n43817435\">"
        );
      parser.Parse(stream);
      SElement element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsTrue(3 == element.Attributes.Count);
      document.Root.RemoveElements();

      // A space between '=' and the opening quote must not stop the value being read; both
      // attributes must be present.
      stream = CreateStream(
        "<meta name=\"keywords\" content= \"obfuscator, .NET obfuscator, .NET licensing, .NET license, obfuscation, protection" +
        ", protector, licensing, code encryption, hardware ID\" />"
        );
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(2 == element.Attributes.Count);
      document.Root.RemoveElements();

      // Same unterminated style value as in TraceSourceTest, with the same four-attribute result
      // expected.
      stream = CreateStream("<table style=\"border-top:solid 1px #FFFFFF;border-left:solid 1px #FFFFFF;><tr>\r\n    <td colspan=2 style=\"border-right:outset 1px #FFFFFF;\">");
      parser.Parse(stream);  
      element = root.LastNode;
      Assert.AreEqual("table", element.LocalName);
      Assert.AreEqual("FFFFFF", (string)element.LastAttribute.Name);
      Assert.AreEqual(element.LastAttribute.Value, "");
      Assert.IsTrue(element.Attributes.Count == 4);
      document.Root.RemoveElements();

      stream = CreateStream(@"<a href=""/search?hl=uk&amp;ie=UTF-8&amp;ei=lNO3TdivDcmgOpKy7cIP&amp;q=.NET+Protection&amp;start=10&amp;sa=N""><img border=""0"" src=""nav_next.gif"" width=""100"" height=""26"" alt=""""><br><strong>Уперед</strong></a>"
      );
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      // The &amp; sequences must not split the href value; splitting on newlines must leave
      // exactly one piece.
      Assert.IsTrue(1 == element.Attribute("href").Value.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);
      document.Root.RemoveElements();

      // A long href made of many &amp;-joined parts; only an element result is required.
      stream = CreateStream(@"<a href=""http://www.google.com/aclk?sa=l&amp;ai=CWCyPlNO3TbfhDYKNOsbylUXZmspuhYPGxQaXl-PDEBABKANQpP_L0f3_____AWClnqSGmCOgAav10P0DyAEBqgQWT9B3TKt-qKtL9Gjz2vzZOCSHEbAkaQ&amp;num=4&amp;sig=AGiWqtyaBonVxKwoWMliybsGEa-3S1NKhg&amp;adurl=http://www.codewall.net"">Protect .<b>Net</b> Applications</a>"
      );
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      document.Root.RemoveElements();

      // The concatenation yields an empty quoted title, then style and href, and an unquoted
      // target; href must still be found through the Attributes extension.
      stream = CreateStream(@"<A title=""" + "" + "\"" + @" style=""className: "" href=""http://www.ibm.com/services/us/iss/html/iss-announcement.html"" target=_self>"
      );
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsNotNull(SElementExtension.Attributes(element, "href"));

      document.Root.RemoveElements();
      // A name with no '=' gets an empty string value; here the '/' before '>' also makes the
      // element empty.
      stream = CreateStream("<tag attr/>");
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsNotNull(element.Attribute("attr"));
      Assert.IsTrue(element.IsEmpty);
      Assert.AreEqual<string>(String.Empty, (string)element.Attribute("attr"));
      document.Root.RemoveElements();
      // The '/' right after the name ends it, even though '=' and an unmatched quote follow, and
      // attr still gets an empty value.
      stream = CreateStream("<tag attr/=\">");
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsNotNull(element.Attribute("attr"));
      Assert.AreEqual<string>(String.Empty, (string)element.Attribute("attr"));
      document.Root.RemoveElements();
      // The space before '/>' does not change the result: attr is present with an empty value.
      stream = CreateStream("<tag attr />");
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsNotNull(element.Attribute("attr"));
      Assert.AreEqual<string>(String.Empty, (string)element.Attribute("attr"));
      document.Root.RemoveElements();
      stream = CreateStream("<tag attr>");
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsNotNull(element.Attribute("attr"));
      Assert.AreEqual<string>(String.Empty, (string)element.Attribute("attr"));
      document.Root.RemoveElements();
      // Explicit empty quotes give the same empty value as a bare name.
      stream = CreateStream("<tag attr=\"\">");
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsNotNull(element.Attribute("attr"));
      Assert.AreEqual<string>(String.Empty, (string)element.Attribute("attr"));
      document.Root.RemoveElements();
      // A '/' directly after '=' is read as the value itself, not as a self-closing marker, so the
      // value is "/".
      stream = CreateStream("<tag attr=/>");
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsNotNull(element.Attribute("attr"));
      Assert.IsFalse(string.IsNullOrWhiteSpace((string)element.Attribute("attr")));
      Assert.AreEqual<string>("/", (string)element.Attribute("attr"));
      document.Root.RemoveElements();
      // An unquoted value runs through an embedded '"' and '<' up to the closing '>', keeping both
      // characters.
      stream = CreateStream("<tag attr=/path/pat\"h/pa<th/a>");
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsNotNull(element.Attribute("attr"));
      Assert.AreEqual<string>("/path/pat\"h/pa<th/a", (string)element.Attribute("attr"));
      document.Root.RemoveElements();
      // Here the value stops where '</div>' begins, while in the previous case an embedded '<' was
      // kept.
      stream = CreateStream("<tag attr=/path/pat\"h/p\"ath/a</div>");
      parser.Parse(stream);
      element = root.LastNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Element);
      Assert.IsNotNull(element.Attribute("attr"));
      Assert.AreEqual<string>("/path/pat\"h/p\"ath/a", (string)element.Attribute("attr"));
      document.Root.RemoveElements();
      // A tab or a line break ends an unquoted value as a space does.
      stream = CreateStream("<tag attr=left\tclass=x\nid=y>");
      parser.Parse(stream);
      element = root.LastNode;
      Assert.AreEqual<string>("left", (string)element.Attribute("attr"));
      // attr, class and id each count once.
      Assert.AreEqual(3, element.Attributes.Count);

      #endregion

    }

    private SgmlStream CreateStream(string literal)
    {
      // Input is encoded to UTF-8 bytes and read back with the same encoding, through a buffer of
      // SgmlStream.BufferSize.
      return new SgmlStream(new MemoryStream(Encoding.UTF8.GetBytes(literal)), Encoding.UTF8, SgmlStream.BufferSize);
    }

    /// <summary>
    ///A test for ReadComment
    ///</summary>
    [TestMethod()]
    public void ReadCommentTest()
    {
      #region SGML Behavior
      {
        // Sets the shared document's type to Html before the comment cases; nothing here resets it
        // for later tests.
        document.DocumentType = SgmlDocumentType.Html;
      }
      #endregion
      #region Set Context
      document.Root.RemoveElements();
      SElement root = document.Root;
      // These locals point at the same shared static parser.
      Context context = SgmlParserTest.parser.Context;
      SgmlParser parser = SgmlParserTest.parser;
      #endregion

      SgmlStream stream;
      SElement comment;
      string value;
      #region normal comment
      // Every "--" between '<!--' and '-->' is removed and all other text, single dashes included,
      // is kept: " - Comment -- Com- -me--nt-- " becomes " - Comment  Com- -ment ".
      stream = CreateStream("<!-- - Comment -- Com- -me--nt-- -->");
      value = @" - Comment  Com- -ment ";
      parser.Parse(stream);
      // Comments are placed under the root's first child, and each later parse appends there, so
      // LastNode is the newest comment.
      comment = root.FirstNode.LastNode;
      Assert.IsNotNull(comment);
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, comment.Value);

      // A conditional comment spanning many lines, with markup inside, must become one comment
      // node, the only child of the root's first child after clearing.
      stream = CreateStream("<!--[if IE]>\r\n<style type=\"text/css\"> \r\n/* place css fixes for all versions of IE in this conditional comment */\r\n.thrColLiqHdr #sidebar2, .thrColLiqHdr #sidebar1 { padding-top: 0px; }\r\n.thrColLiqHdr #mainContent { zoom: 1; padding-top: 0px; }\r\n/* the above proprietary zoom property gives IE the hasLayout it needs to avoid several bugs */\r\n</style>\r\n<![endif]-->");
      document.Root.RemoveElements();
      parser.Parse(stream);
      comment = root.FirstNode.LastNode;
      Assert.IsNotNull(comment);
      Assert.IsTrue(1 == root.FirstNode.Nodes.Count);
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);


      #endregion
      #region comment inside this tag
      #region <!-- Hello --->
      // The extra dash before '>' is not kept in the value.
      stream = CreateStream("<!-- Hello --->");
      value = " Hello ";
      parser.Parse(stream);
      comment = root.FirstNode.LastNode;
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, comment.Value);

      #endregion
      #region <!-- . -- >
      // A space between the closing dashes and '>' still ends the comment, and that space stays in
      // the value.
      stream = CreateStream(@"<!-- . -- >");
      value = " .  ";
      parser.Parse(stream);
      comment = root.FirstNode.LastNode;
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, comment.Value);
      #endregion
      #region <!>
      // An empty '<!>' declaration is read as a comment with an empty value.
      stream = CreateStream(@"<!>");
      value = "";
      parser.Parse(stream);
      comment = root.FirstNode.LastNode;
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, comment.Value);
      #endregion
      #region <!-- Hello -->
      stream = CreateStream(@"<!-- Hello -->");
      value = " Hello ";
      parser.Parse(stream);
      comment = root.FirstNode.LastNode;
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, comment.Value);
      #endregion
      #region <!-- Hello -- -- Hello-->
      // A "--" pair in the middle is removed the same way, leaving the spaces on both sides: "
      // Hello   Hello".
      stream = CreateStream(@"<!-- Hello -- -- Hello-->");
      value = " Hello   Hello";
      parser.Parse(stream);
      comment = root.FirstNode.LastNode;
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, comment.Value);
      #endregion
      #region <!---->
      // No text between the markers gives an empty value.
      stream = CreateStream(@"<!---->");
      value = "";
      parser.Parse(stream);
      comment = root.FirstNode.LastNode;
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, comment.Value);
      #endregion
      #region <!------ Hello -->
      // The extra "--" right after the opening is removed, leaving " Hello ".
      stream = CreateStream(@"<!------ Hello -->");
      value = " Hello ";
      parser.Parse(stream);
      comment = root.FirstNode.LastNode;
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, comment.Value);
      #endregion
      #region <!------> hello-->
      // The comment closes at the first '>', so its value is empty and " hello-->" becomes a
      // following node; that is why PreviousNode is used.
      stream = CreateStream(@"<!------> hello-->");
      value = "";
      parser.Parse(stream);
      comment = root.FirstNode.LastNode.PreviousNode;
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, comment.Value);
      document.Root.RemoveElements();
      #endregion
      #region  Comments within Javascript
      // The first '<!--' has no '-->', so it ends at the next '>' with the asserted value. After
      // it comes an element named xx, which must hold a comment built from the second '<!--'.
      stream = CreateStream(
        @"<!-- language=""Javascript"" src=""http:\//www.icodeasp.com/code.js""><xx/script><!-- language=""Javascript"">GetReferrer(1103)<xx/script>"
        + "\r\n"
        );
      value =
        " language=\"Javascript\" src=\"http:\\//www.icodeasp.com/code.js\"";
      parser.Parse(stream);
      var element = root.FirstNode.FirstNode;
      Assert.IsTrue(element.NodeType == SgmlNodeType.Comment);
      Assert.AreEqual<string>(value, element.Value);
      element = root.SelectElement(".//xx");
      Assert.IsNotNull(element);
      comment = element.FirstNode;
      Assert.IsNotNull(comment);
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);

      // A run of several dashes before '>' still closes the comment.
      stream = CreateStream(
        @"<!-- Code for :bbc----->"
        );
      parser.Parse(stream);
      comment = root.FirstNode.LastNode;
      Assert.IsTrue(comment.NodeType == SgmlNodeType.Comment);


      #endregion

      #endregion
    }

  }
}
