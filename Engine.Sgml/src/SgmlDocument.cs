/*
 * Holds an SGML/HTML document as a tree under a root node of type Document, loads it from a URL, a
 * reader or a stream, and can validate it and write it back out. Each load first brings the schema
 * up to date, sets the document type from the schema name, clears the tree, lets the shared parser
 * fill it and then runs the validator when CanValidate allows. The parser and the validator share
 * one rule set created in the constructor. The navigator, the XML reader and the writers all work
 * over the same root element. When no schema is given, a DTD embedded in the assembly is loaded
 * once and cached for all instances.
 */
namespace Engine.Sgml {
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Reflection;
  using System.Text;
  using System.Xml;
  using System.Xml.XPath;
  using Engine.Dtd.Schema;
  using Engine.Sgml.Configuration;
  using Engine.Sgml.Decoding;
  using Engine.Sgml.Parser;
  using Engine.Sgml.Validation;
  using Engine.Sgml.XPath;

  public class SgmlDocument : IXPathNavigable {

    #region Variables

    /// <summary>
    /// LoadSchemaFromManifest loads this at most once per process, and every instance built with
    /// the parameterless constructor shares it. IsSchemaInternal compares against it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static DtdSchema embeddedSchema;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static Object lockObject = new Object();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private UrlResolver urlResolver;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DocumentValidator validator;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SElement rootElement;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SgmlNavigator navigator;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SgmlParser parser;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TraceSource traceSource;

    /// <summary>
    /// Used to decode Stream input and given to the URL resolver as its fallback. Save(Stream) also
    /// uses it when no encoding was detected.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Encoding defaultEncoding;

    /// <summary>
    /// Reader and stream loads set this to the current directory; a URL load sets it to the
    /// resolved address.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Uri url;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DtdSchema schema;

    #endregion Variables

    #region Properties

    public SElement Root {
      get { return rootElement; }
    }

    public ValidatorBehavior ValidatorBehavior { get; private set; }

    public Encoding DefaultEncoding {
      get { return defaultEncoding; }
      set {
        Guard.ArgumentNotNull(value, "value");
        defaultEncoding = value;
      }
    }

    public TraceSource TraceSource {
      get { return traceSource; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// The order matters. ValidatorBehavior and the validator must exist before
    /// UpdateSchemaContext, which reads DtdDisabled and initializes the validator's rules. The
    /// parser is created afterwards, so UpdateSchemaContext skips it, and it then receives the
    /// rules that are already initialized.
    /// </summary>
    public SgmlDocument(DtdSchema schema) {
      Guard.ArgumentNotNull(schema, "schema");
      defaultEncoding = Encoding.UTF8;
      traceSource = new TraceSource("Obvovio");
      urlResolver = new UrlResolver();
      rootElement = new SElement(".", SgmlNodeType.Document);
      navigator = new SgmlNavigator(rootElement);
      ValidatorBehavior = new ValidatorBehavior();
      validator = new DocumentValidator(this, schema);
      UpdateSchemaContext(schema);
      parser = new SgmlParser(this, validator.ValidationRules);
      Debug.Assert(ValidatorBehavior.Rules != null);
    }

    public SgmlDocument()
      : this(LoadSchemaFromManifest()) {
    }

    /// <summary>
    /// Double-checked locking: the outer null test skips the lock once the schema is cached. The
    /// inner test stops a thread that was waiting on the lock from loading it a second time. The
    /// resource name is the assembly name followed by ".Schema.Loose.dtd". A missing resource
    /// throws InvalidOperationException, and the stream is disposed whether or not loading
    /// succeeds.
    /// </summary>
    internal static DtdSchema LoadSchemaFromManifest() {
      if(embeddedSchema == null) {
        lock(lockObject) {
          if(embeddedSchema == null) {
            var assembly = Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream(String.Format("{0}.Schema.Loose.dtd", assembly.GetName().Name));
            try {
              if(stream == null)
                throw new InvalidOperationException("Could not found internal DTD (document type definition) resource.");
              embeddedSchema = DtdSchema.Load(new StreamReader(stream), new Uri(assembly.CodeBase), "HTML");
            }
            finally {
              if(stream != null)
                stream.Dispose();
            }
          }
        }
      }
      return embeddedSchema;
    }

    #region Load

    public void Load(Uri url) {
      Load(url, HttpRequestSettings.DefaultSettings, schema);
    }

    public void Load(Uri url, HttpRequestSettings settings) {
      Load(url, settings, schema);
    }

    public void Load(Uri url, DtdSchema schema) {
      Load(url, HttpRequestSettings.DefaultSettings, schema);
    }

    /// <summary>
    /// Only absolute URLs are accepted. After the entity is fetched, Url is replaced by the
    /// resolver's resolved address and Encoding by the stream's encoding. If a content type is
    /// reported and classified as Unknown, the body is not parsed: the tree is replaced by one
    /// PCData text node holding the whole text, and no validation runs. Otherwise the stream goes
    /// through LoadInternal.
    /// </summary>
    public void Load(Uri url, HttpRequestSettings settings, DtdSchema schema) {
      Guard.ArgumentNotNull(url, "url");
      Guard.ArgumentNotNull(settings, "settings");
      Guard.ArgumentNotNull(schema, "schema");
      if(!url.IsAbsoluteUri)
        throw new ArgumentException("The url (uniform resource locator) must be absolute.");
      // ReferenceEquals skips the update when the current schema instance is passed again, which
      // is what the shorter overloads do.
      if(!ReferenceEquals(this.schema, schema))
        UpdateSchemaContext(schema);
      UpdateDocumentType();
      this.url = url;
      urlResolver.DefaultEncoding = DefaultEncoding;
      string type;
      using(var stream = urlResolver.GetEntity(Url, settings, out type)) {
        this.Encoding = stream.Encoding;
        this.url = urlResolver.ResolvedUrl;
        if(type != null && SgmlDocumentType.Unknown == Detector.DetectDocumentType(type)) {
          rootElement.Nodes.Clear();
          var node = rootElement.Nodes.Push();
          node.Clear();
          node.Name = DName.PCData.ToString();
          node.NodeType = SgmlNodeType.Text;
          node.DName = DName.PCData;
          node.Value = stream.ReadToEnd();
        }
        else LoadInternal(stream);
      }
    }

    public void Load(TextReader stream) {
      Load(stream, schema);
    }

    /// <summary>
    /// Reads text directly, so no encoding is detected and Encoding keeps its value from any
    /// earlier load.
    /// </summary>
    public void Load(TextReader stream, DtdSchema schema) {
      Guard.ArgumentNotNull(stream, "reader");
      Guard.ArgumentNotNull(schema, "schema");
      url = new Uri(Directory.GetCurrentDirectory());
      if(!ReferenceEquals(this.schema, schema))
        UpdateSchemaContext(schema);
      UpdateDocumentType();
      rootElement.Nodes.Clear();
      parser.Parse(stream);
      if(CanValidate())
        validator.Validate(this);
    }

    public void Load(Stream stream) {
      Guard.ArgumentNotNull(stream, "stream");
      Load(stream, schema);
    }

    public void Load(Stream stream, DtdSchema schema) {
      Guard.ArgumentNotNull(stream, "stream");
      Guard.ArgumentNotNull(schema, "schema");
      url = new Uri(Directory.GetCurrentDirectory());
      if(!ReferenceEquals(this.schema, schema))
        UpdateSchemaContext(schema);
      UpdateDocumentType();
      LoadInternal(new SgmlStream(stream, DefaultEncoding, SgmlStream.BufferSize));
    }

    /// <summary>
    /// DetectEncoding is handed the parser context and the root element. The tree is therefore
    /// cleared before detection and again after it, so parsing starts from an empty root.
    /// </summary>
    private void LoadInternal(SgmlStream stream) {
      rootElement.Nodes.Clear();
      Encoding = stream.DetectEncoding(parser.Context, rootElement);
      rootElement.Nodes.Clear();
      parser.Parse(stream);
      if(CanValidate()) {
        validator.Validate(this);
      }
    }

    #endregion Load

    /// <summary>
    /// Changes the given schema: the inclusion node's name is added to the root declaration's
    /// inclusions only if it is absent. This keeps the shared embedded schema free of duplicates
    /// when several documents use it. Rules are initialized only while the DTD is enabled.
    /// </summary>
    private void UpdateSchemaContext(DtdSchema schema) {
      Debug.Assert(schema != null);
      this.schema = schema;
      // Null during construction, because the parser is created after the first call.
      if(parser != null)
        parser.Context.Schema = schema;
      if(!schema.RootDeclaration.ContentModel.Inclusions.Contains(InclusionNode.Instance.Name))
        schema.RootDeclaration.ContentModel.Inclusions.Add(InclusionNode.Instance.Name);
      if(!ValidatorBehavior.DtdDisabled)
        validator.ValidationRules.Initialize(schema, ValidatorBehavior);
    }

    /// <summary>
    /// Only Html or Unknown is chosen here, by comparing the schema name with the "html" entry of
    /// the schema's name table.
    /// </summary>
    private void UpdateDocumentType() {
      if(Schema.Name == Schema.Names["html", false])
        DocumentType = SgmlDocumentType.Html;
      else DocumentType = SgmlDocumentType.Unknown;
    }

    #region CreateReader

    public XmlReader CreateReader() {
      return new XmlTextReader(rootElement);
    }

    #endregion CreateReader

    #region CreateNavigator

    /// <summary>
    /// Returns the navigator built in the constructor, so every caller gets the same instance.
    /// </summary>
    public XPathNavigator CreateNavigator() {
      return navigator;
    }

    #endregion CreateNavigator

    #region SelectElement

    public SElement SelectElement(String expression) {
      Guard.ArgumentNotNull(expression, "expression");
      return navigator.SelectElement(expression);
    }

    #endregion SelectElement

    #region SelectAttribute

    public SAttribute SelectAttribute(String expression) {
      Guard.ArgumentNotNull(expression, "expression");
      return navigator.SelectAttribute(expression);
    }

    #endregion SelectAttribute

    #region SelectElements

    public IEnumerable<SElement> SelectElements(String expression) {
      Guard.ArgumentNotNull(expression, "expression");
      return navigator.SelectElements(expression);
    }

    #endregion SelectElements

    #region SelectAttributes

    public IEnumerable<SAttribute> SelectAttributes(String expression) {
      Guard.ArgumentNotNull(expression, "expression");
      return navigator.SelectAttributes(expression);
    }

    #endregion SelectAttributes

    #region Url

    public Uri Url {
      get { return url; }
    }

    #endregion Url

    #region Schema

    public DtdSchema Schema {
      get { return schema; }
    }

    /// <summary>
    /// True when the document uses the cached embedded schema rather than one supplied by the
    /// caller.
    /// </summary>
    internal bool IsSchemaInternal {
      get { return embeddedSchema == schema; }
    }

    #endregion Schema

    #region DocumentType

    internal SgmlDocumentType DocumentType { get; set; }

    /// <summary>
    /// Unknown and Html documents are validated unless the DTD is disabled. Xml documents also need
    /// a schema other than the embedded one. Any other value throws.
    /// </summary>
    internal bool CanValidate() {
      switch(DocumentType) {
        case SgmlDocumentType.Unknown:
        case SgmlDocumentType.Html: {
            return !ValidatorBehavior.DtdDisabled;
          }
        case SgmlDocumentType.Xml: {
            return !IsSchemaInternal && !ValidatorBehavior.DtdDisabled;
          }
      }
      throw new InvalidOperationException("Unknown the type of a the document.");
    }

    #endregion DocumentType

    #region Encoding

    public Encoding Encoding { get; private set; }

    #endregion Encoding

    #region Save

    /// <summary>
    /// PreserveWhitespace selects the plain writer; otherwise the formatting writer is used. The
    /// writer is flushed but not disposed, so the caller's writer stays open.
    /// </summary>
    public void Save(TextWriter writer) {
      Guard.ArgumentNotNull(writer, "writer");
      var sgmlWriter = default(SgmlTextWriter);
      if(ValidatorBehavior.PreserveWhitespace)
        sgmlWriter = new SgmlTextWriter(writer);
      else sgmlWriter = new SgmlTextFormatWriter(writer);
      sgmlWriter.WriteDocument(rootElement);
      sgmlWriter.Flush();
    }

    public void Save(Stream stream, Encoding encoding) {
      Guard.ArgumentNotNull(stream, "stream");
      Guard.ArgumentNotNull(encoding, "encoding");
      // The StreamWriter is not disposed here, so the caller's stream is not closed.
      Save(new StreamWriter(stream, encoding));
    }

    /// <summary>
    /// Prefers the encoding detected during the last load. It falls back to DefaultEncoding when
    /// none was set, for example after a TextReader load on a new document.
    /// </summary>
    public void Save(Stream stream) {
      Guard.ArgumentNotNull(stream, "stream");
      if(Encoding == null)
        Save(stream, DefaultEncoding);
      else Save(stream, Encoding);
    }

    public override String ToString() {
      using(var writer = new SgmlTextFormatWriter()) {
        writer.WriteDocument(rootElement);
        writer.Flush();
        return writer.ToString();
      }
    }

    public String ToString(Boolean disableFormatting) {
      var sgmlWriter = default(SgmlTextWriter);
      try {
        if(disableFormatting)
          sgmlWriter = new SgmlTextWriter();
        else sgmlWriter = new SgmlTextFormatWriter();
        sgmlWriter.WriteDocument(rootElement);
        sgmlWriter.Flush();
        return sgmlWriter.ToString();
      }
      finally {
        sgmlWriter.Dispose();
      }
    }

    /// <summary>
    /// The first Read positions the reader. Each ReadOuterXml call then returns one top-level node
    /// and moves past it, so the loop appends the siblings one by one until the reader leaves the
    /// Interactive state.
    /// </summary>
    internal String ToXml() {
      using(var xmlReader = CreateReader()) {
        var sb = new StringBuilder();
        if(xmlReader.Read()) {
          while(xmlReader.ReadState == ReadState.Interactive) {
            sb.Append(xmlReader.ReadOuterXml());
          }
        }
        return sb.ToString();
      }
    }

    #endregion Save

    #endregion Methods

  }

}
