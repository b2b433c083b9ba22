/*
 * MSTest tests that load DTD schemas from sample files, fixed local paths, literal strings and
 * pre-resolved streams, and check a few results from the loaded schema and its content model
 * types. MyTestInitialize runs before every test. It checks that the sample folders exist and
 * records the schema folder, which GetUrl joins with file names. Most load tests assert nothing
 * and pass when DtdSchema.Load returns without throwing. One test writes an entity catalog section
 * into the executable's configuration file, and that change persists for later code that reads the
 * configuration.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Engine;
using Engine.Dtd;
using Engine.Dtd.Configuration;
using Engine.Dtd.Schema;
using Engine.Sgml.Configuration;

namespace Engine.Sgml.Test
{
	/// <summary>
	/// Each test method gets a fresh instance, so schemaDir must be set again by MyTestInitialize
	/// before any test that calls GetUrl.
	/// </summary>
	[TestClass]
	public class DtdSchemeTest
	{
		/// <summary>
		/// Assigned by the test framework through the TestContext property before MyTestInitialize
		/// runs; MyTestInitialize reads TestDir from it.
		/// </summary>
		private TestContext testContextInstance;
		/// <summary>
		/// Absolute path of the schema samples folder, set in MyTestInitialize and used only by
		/// GetUrl.
		/// </summary>
		private string schemaDir;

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

		[TestInitialize()]
		public void MyTestInitialize()
		{
			// TestDir is a folder inside the solution folder's results tree, so GetParent plus
			// Parent climbs two levels to the folder that holds the sample directories.
			DirectoryInfo solutionDir = System.IO.Directory.GetParent(TestContext.TestDir).Parent;
			DirectoryInfo dtdSchemaDir = new DirectoryInfo(Path.Combine(solutionDir.FullName, "Scheme Samples"));
            DirectoryInfo savedDir = new DirectoryInfo(Path.Combine(solutionDir.FullName, "Saved Docs"));
			DirectoryInfo docDir = new DirectoryInfo(Path.Combine(solutionDir.FullName, "Document Samples"));

			// All three sample folders must exist, although only the schema folder is kept; a
			// missing one fails every test at setup.
			Assert.IsTrue(dtdSchemaDir.Exists);
			Assert.IsTrue(docDir.Exists);
			Assert.IsTrue(savedDir.Exists);

			schemaDir = dtdSchemaDir.FullName;
		}

		private Uri GetUrl(string fileName)
		{
			// The combined path is absolute, so the Uri is a file URI; a relative path here would
			// make the Uri constructor throw.
			return new Uri(Path.Combine(schemaDir, fileName));
		}

        [TestMethod]
        public void CreateEntityCatalogTest()
        {
            EntityCatalogSection section = new EntityCatalogSection();
            // Public identifiers map either to bare file names or to absolute URLs (here the files of
            // w3c-sgml-lib). Both kinds are stored side by side in one catalog.
            section.PublicEntities.Add(new PublicElement("-//W3C//DTD HTML 4.0//EN", "strict.dtd"));
            // Two public identifiers may map to the same file; the catalog only requires distinct
            // keys.
            section.PublicEntities.Add(new PublicElement("-//W3C//DTD HTML 4.0 Transitional//EN", "loose.dtd"));
            section.PublicEntities.Add(new PublicElement("-//W3C//DTD HTML 4.01 Transitional//EN", "loose.dtd"));
            section.PublicEntities.Add(new PublicElement("-//W3C//DTD XHTML 1.1//EN", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml11-20101123/xhtml11.dtd"));
            section.PublicEntities.Add(new PublicElement("-//W3C//DTD XHTML 1.0 Strict//EN", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml1-20020801/xhtml1-strict.dtd"));
            section.PublicEntities.Add(new PublicElement("-//W3C//DTD XHTML 1.0 Transitional//EN", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml1-20020801/xhtml1-transitional.dtd"));
            section.PublicEntities.Add(new PublicElement("-//W3C//DTD XHTML 1.0 Frameset//EN", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml1-20020801/xhtml1-frameset.dtd"));
            section.PublicEntities.Add(new PublicElement("-//WAPFORUM//DTD XHTML Mobile 1.0//EN", "http://www.wapforum.org/DTD/xhtml-mobile10.dtd"));
            section.PublicEntities.Add(new PublicElement("ISO 8879-1986//ENTITIES Added Latin 1//EN//HTML", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/IETF/ISOlat1.ent"));
            section.PublicEntities.Add(new PublicElement("-//W3C//ENTITIES Latin1//EN//HTML", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-html401-19991224/HTMLlat1.ent"));
            section.PublicEntities.Add(new PublicElement("-//W3C//ENTITIES Symbols//EN//HTML", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-html401-19991224/HTMLsymbol.ent"));
            section.PublicEntities.Add(new PublicElement("-//W3C//ENTITIES Special//EN//HTML", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-html401-19991224/HTMLspecial.ent"));
            section.PublicEntities.Add(new PublicElement("-//W3C//ENTITIES Latin 1 for XHTML//EN", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml-modularization-20100729/xhtml-lat1.ent"));
            section.PublicEntities.Add(new PublicElement("-//W3C//ENTITIES Symbols for XHTML//EN", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml-modularization-20100729/xhtml-symbol.ent"));
            section.PublicEntities.Add(new PublicElement("-//W3C//ENTITIES Special for XHTML//EN", "file:///usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml-modularization-20100729/xhtml-special.ent"));
            // Opening with ConfigurationUserLevel.None edits the application's own configuration
            // file, not a per-user file.
            System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            // The old section is removed first, so Add never meets an existing section named
            // "catalog".
            configuration.Sections.Remove("catalog");
            configuration.Sections.Add("catalog", section);
            // Modified mode writes only the changed sections back to the file.
            configuration.Save(System.Configuration.ConfigurationSaveMode.Modified);
            // Without the refresh, later GetSection calls in this process would still return the
            // cached section read before the save.
            System.Configuration.ConfigurationManager.RefreshSection("catalog");
        }

		[TestMethod]
		public void GetDElementDeclarationTest()
		{
			DtdSchema schema = DtdSchema.Load(new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml1-20020801/xhtml1-strict.dtd"), "html");
			DElementDeclaration dResult = schema.GetElementDeclaration("u");
			// Neither the lowercase nor the uppercase name has a declaration in this schema, and
			// each lookup is made twice to show that a repeated failed lookup still returns null.
			Assert.IsNull(dResult);

			dResult = schema.GetElementDeclaration("u");
			Assert.IsNull(dResult);

			DElementDeclaration dResult1 = schema.GetElementDeclaration("U");
			Assert.IsNull(dResult1);

			dResult1 = schema.GetElementDeclaration("U");
			Assert.IsNull(dResult1);

			// The same check runs on a second load of the same DTD.
			schema = DtdSchema.Load(new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml1-20020801/xhtml1-strict.dtd"), "html");
			dResult = schema.GetElementDeclaration("u");
			Assert.IsNull(dResult);

			dResult1 = schema.GetElementDeclaration("U");
			Assert.IsNull(dResult1);
		}

		[TestMethod]
		public void LoadReportSchema()
		{
			DtdSchema schema = DtdSchema.Load(GetUrl("Report.dtd"), "REPORT");
		}

		[TestMethod]
		public void LoadCatalogSchema()
		{
			DtdSchema schema = DtdSchema.Load(GetUrl("Catalog.dtd"), "CATALOG");
		}

		[TestMethod]
		public void LoadTvScheduler()
		{
			DtdSchema schema = DtdSchema.Load(GetUrl("TV Scheduler.dtd"), "TVSCHEDULE");
		}

		[TestMethod]
		public void LoadNewsPaper()
		{
			DtdSchema schema = DtdSchema.Load(GetUrl("News Paper.dtd"), "NEWSPAPER");
		}

        [TestMethod]
        public void LoadStrictSchema()
        {
            // The first load uses a lowercase root name and any DtdException from it is swallowed.
            // Only the second load, with the uppercase root name, decides the result.
            DtdSchema schema = null;
            try
            {
                schema = DtdSchema.Load(new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/REC-html40-19980424/strict.dtd"), "html");
            }
            catch(DtdException) {
            }
            schema = DtdSchema.Load(new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/REC-html40-19980424/strict.dtd"), "HTML");
        }

        [TestMethod]
		public void LoadXhtmlStrictSchema()
		{
			// The entity is first resolved into an SgmlStream; the encoding it reports is not
			// used, and the same location is passed with the stream to Load.
			UrlResolver urlResolver = new UrlResolver();
			HttpRequestSettings requestSettings = new HttpRequestSettings();
			requestSettings.Timeout = 200 * 1000;
			Uri location = new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/REC-xhtml1-20020801/xhtml1-strict.dtd");
			string encoding;
			SgmlStream stream = urlResolver.GetEntity(location, requestSettings, out encoding);

			DtdSchema schema = DtdSchema.Load(stream, location, "html");
		}

		[TestMethod]
		public void LoadFramesetSchema()
		{
			UrlResolver urlResolver = new UrlResolver();
			HttpRequestSettings requestSettings = new HttpRequestSettings();
			requestSettings.Timeout = 200 * 1000;
			Uri location = new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/REC-html40-19980424/frameset.dtd");
			string encoding;
			SgmlStream stream = urlResolver.GetEntity(location, requestSettings, out encoding);

			DtdSchema schema = DtdSchema.Load(stream, location, "HTML");
		}

		[TestMethod]
		public void LoadLooseSchema()
		{
			UrlResolver urlResolver = new UrlResolver();
			HttpRequestSettings requestSettings = new HttpRequestSettings();
			requestSettings.Timeout = 200 * 1000;
			Uri location = new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/REC-html40-19980424/loose.dtd");
			string encoding;
			SgmlStream stream = urlResolver.GetEntity(location, requestSettings, out encoding);

			DtdSchema schema = DtdSchema.Load(stream, location, "HTML");
		}

        [TestMethod]
        public void LoadHTMLSpecFromInternetSchema()
        {
            UrlResolver urlResolver = new UrlResolver();
            HttpRequestSettings requestSettings = new HttpRequestSettings();
            requestSettings.Timeout = 200 * 1000;
            Uri location = new Uri("/usr/share/xml/w3c-sgml-lib/schema/dtd/IETF/html.dtd");
            string encoding;
            SgmlStream stream = urlResolver.GetEntity(location, requestSettings, out encoding);
            DtdSchema schema = DtdSchema.Load(stream, location, "HTML");
        }

		/// <summary>
		/// This method has no TestMethod attribute, so the test runner does not run it.
		/// </summary>
		public void LoadHTMLSpecSchema()
		{
			DtdSchema schema = DtdSchema.Load(GetUrl(@"ietf dtd html en.dtd"), "HTML");
		}

		[TestMethod]
		public void LoadAnthologySchema()
		{
			DtdSchema schema = DtdSchema.Load(GetUrl("Anthology.dtd"), "ANTHOLOGY");
		}

		[TestMethod]
		public void LoadResumeSchema()
		{
			DtdSchema schema = DtdSchema.Load(GetUrl("Resume.dtd"), "resume");
		}

		[TestMethod]
		public void LoadDefaultSchema() {
			// The schema comes from SgmlDocument rather than from a file or URI, so this needs
			// none of the sample folders.
			DtdSchema schema = SgmlDocument.LoadSchemaFromManifest();
		}

		[TestMethod]
		public void LoadMalformedSchema()
		{
			// An unclosed name group must be reported with the place it was found.
			try
			{
				// Column 21 is the '>' of "<!ELEMENT A - - (B|C>": 16 characters come before '(',
				// then "(B|C" fills columns 17 to 20, and '>' appears where ')' should close the
				// group.
				DtdSchema.Load(new StringReader("<!ELEMENT A - - (B|C>"), null, "A");
				// Assert.Fail throws AssertFailedException, not DtdException, so the catch below
				// cannot hide a load that wrongly succeeds.
				Assert.Fail("A malformed DTD was loaded.");
			}
			catch (DtdException e)
			{
				StringAssert.StartsWith(e.Context, "Ln 1 Col 21");
			}
		}

		[TestMethod]
		public void LoadParameterEntityReference()
		{
			// A top-level reference to a parameter entity with a quoted literal reads its declarations.
			DtdSchema schema = DtdSchema.Load(new StringReader("<!ENTITY % decl \"<!ELEMENT A - - (#PCDATA)>\"> %decl;"), null, "A");
			// The root name "A" matches the element declared in the entity's text, so the lookup
			// finds the declaration that came from the entity expansion.
			Assert.IsNotNull(schema.GetElementDeclaration("A"));
		}

		[TestMethod]
		public void MoveModelGroupItems()
		{
			// One DNameCollection supplies every name, so all elements share one name table.
			DNameCollection names = new DNameCollection();
			DModelGroups model = new DModelGroups(DGroupOrderType.Sequence, DElementOccurrence.OnlyOnce);
			DModelGroups group = new DModelGroups(DGroupOrderType.OnlyOne, DElementOccurrence.OnlyOnce);
			DElement a = new DElement(names.Add("a"));
			group.Add(new DElement(names.Add("x")));
			group.Add(new DElement(names.Add("y")));
			model.Add(a);
			model.Add(group);
			// The model now reads a, (x|y), b, and enumerating it would give "a x y b".
			model.Add(new DElement(names.Add("b")));

			// A nested group enumerates its own elements only.
			Assert.AreEqual("x y", String.Join(" ", group.Select(e => e.Name.ToString())));

			// An element or a group added again to its own collection moves to the end.
			model.Add(a);
			// Enumerating the outer model flattens the nested group into its elements: after a
			// moves to the end the order is (x|y), b, a, which reads "x y b a".
			Assert.AreEqual("x y b a", String.Join(" ", model.Select(e => e.Name.ToString())));
			model.Add(group);
			// Moving the group puts its items x and y after b and a, so the order becomes b, a,
			// (x|y).
			Assert.AreEqual("b a x y", String.Join(" ", model.Select(e => e.Name.ToString())));
		}

		[TestMethod]
		public void LoadEmptySchema()
		{
			DtdSchema schema = null;

			// DtdException is caught, so the test passes whether Empty.dtd loads or is rejected;
			// it fails only on other exceptions, including any thrown while reading Message or
			// Context.
			try
			{
				schema = DtdSchema.Load(GetUrl("Empty.dtd"), "empty");
			}
			catch (DtdException e)
			{
				string message = e.Message;
				string context = e.Context;
			}
		}
	}
}
