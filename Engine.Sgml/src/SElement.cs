using Engine.Dtd.Schema;
using Engine.Sgml.XPath;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Engine.Sgml
{
  /// <summary>
  /// Node of an SGML tree that can hold child nodes and attributes: the document node, elements,
  /// and also text, comments, processing instructions and the other node types.
  /// </summary>
  [DebuggerDisplay("{NodeType} {Name} Nodes = {Nodes.Count}")]
  public class SElement : SObject
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SObjectCollection<SElement> nodes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SObjectCollection<SAttribute> attributes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DElementDeclaration declaration;

    /// <summary>
    /// Set when the declaration was assigned directly, as the builders of missing elements do,
    /// instead of being looked up for a parsed name.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool constructed;

    /// <summary>
    /// Creates an empty node; the node collections use it as their generator.
    /// </summary>
    internal SElement()
    {
      this.nodes = new SObjectCollection<SElement>(8, () => new SElement());
      this.attributes = new SObjectCollection<SAttribute>(4, () => new SAttribute());
      this.Clear();
    }

    /// <summary>
    /// Creates a node with the specified name and type.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="type">The node type.</param>
    public SElement(SName name, SgmlNodeType type)
      : this()
    {
      Guard.ArgumentNotNull(name, "name");
      this.Name = name;
      this.NodeType = type;
    }

    #region Properties

    /// <summary>
    /// Gets the child nodes.
    /// </summary>
    internal SObjectCollection<SElement> Nodes
    {
      get { return this.nodes; }
    }

    /// <summary>
    /// Gets the attributes.
    /// </summary>
    internal SObjectCollection<SAttribute> Attributes
    {
      get { return this.attributes; }
    }

    /// <summary>
    /// Gets or sets the declaration of the element in the DTD. Assigning it marks the element as
    /// constructed (see <see cref="IsConstructedElement"/>).
    /// </summary>
    public DElementDeclaration Declaration
    {
      get { return this.declaration; }
      set
      {
        this.declaration = value;
        this.constructed = true;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the element has no content, as "&lt;name/&gt;" or
    /// an EMPTY declaration gives.
    /// </summary>
    public bool IsEmpty { get; set; }

    /// <summary>
    /// Gets the first child node.
    /// </summary>
    public SElement FirstNode
    {
      get { return this.nodes.FirstElement; }
    }

    /// <summary>
    /// Gets the last child node.
    /// </summary>
    public SElement LastNode
    {
      get { return this.nodes.LastElement; }
    }

    /// <summary>
    /// Gets the next sibling, or null for the last node.
    /// </summary>
    public override SElement NextNode
    {
      get
      {
        if (this.Parent == null || this.OrderIndex < 0)
          return null;
        return this.Parent.Nodes[this.OrderIndex + 1];
      }
    }

    /// <summary>
    /// Gets the previous sibling, or null for the first node.
    /// </summary>
    public SElement PreviousNode
    {
      get
      {
        if (this.Parent == null || this.OrderIndex < 0)
          return null;
        return this.Parent.Nodes[this.OrderIndex - 1];
      }
    }

    /// <summary>
    /// Gets the topmost ancestor, the document node of a parsed tree.
    /// </summary>
    public SElement Root
    {
      get
      {
        SElement root = this;
        while (root.Parent != null)
          root = root.Parent;
        return root;
      }
    }

    /// <summary>
    /// Gets the depth of the node as XML readers count it: the document node and its children
    /// are at depth 0.
    /// </summary>
    public int Depth
    {
      get
      {
        int depth = 0;
        for (SElement parent = this.Parent; parent != null; parent = parent.Parent)
          if (parent.NodeType != SgmlNodeType.Document)
            depth++;
        return depth;
      }
    }

    /// <summary>
    /// Gets the first attribute.
    /// </summary>
    public SAttribute FirstAttribute
    {
      get { return this.attributes.FirstElement; }
    }

    /// <summary>
    /// Gets the last attribute.
    /// </summary>
    public SAttribute LastAttribute
    {
      get { return this.attributes.LastElement; }
    }

    /// <summary>
    /// Gets a value indicating whether the element has attributes.
    /// </summary>
    public bool HasAttributes
    {
      get { return this.attributes.Count > 0; }
    }

    /// <summary>
    /// Gets a value indicating whether the element has child nodes of any type.
    /// </summary>
    public bool HasElements
    {
      get { return this.nodes.Count > 0; }
    }

    /// <summary>
    /// Gets a value indicating whether the element has a declaration in the DTD.
    /// </summary>
    public bool HasDeclaration
    {
      get { return this.declaration != null; }
    }

    /// <summary>
    /// Gets a value indicating whether the DTD defines the node: a declared element, or text or
    /// character data.
    /// </summary>
    public bool DefinedInScheme
    {
      get
      {
        if (this.DName == null)
          return false;
        if (this.DName == DName.PCData || this.DName == DName.CData)
          return true;
        return this.declaration != null;
      }
    }

    /// <summary>
    /// Gets the element type: End for an end tag, Empty for an empty or EMPTY-declared element,
    /// otherwise Default.
    /// </summary>
    public DElementType ElementType
    {
      get
      {
        if (this.NodeType == SgmlNodeType.EndElement)
          return DElementType.End;
        if (this.IsEmpty || this.ContentModelType() == DContentModelType.Empty)
          return DElementType.Empty;
        return DElementType.Default;
      }
    }

    /// <summary>
    /// Gets a path of the node such as "/HTML[1]/BODY[1]/table[1]", for messages.
    /// </summary>
    public string XPath
    {
      get
      {
        if (this.Parent == null)
          return this.NodeType == SgmlNodeType.Document ? "/" : BuildStep();

        var builder = new StringBuilder();
        for (SElement node = this; node.Parent != null; node = node.Parent)
          builder.Insert(0, node.BuildStep()).Insert(0, '/');
        return builder.ToString();
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Resets every field and empties the child nodes and attributes, so a node handed back by
    /// Push can be filled again. OrderIndex is kept because the collection sets it.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      this.IsEmpty = false;
      this.declaration = null;
      this.constructed = false;
      this.nodes.Clear();
      this.attributes.Clear();
    }

    /// <summary>
    /// Gets the child nodes in order, text and other nodes included.
    /// </summary>
    public IEnumerable<SElement> Elements()
    {
      for (int i = 0; i < this.nodes.Count; i++)
        yield return this.nodes[i];
    }

    /// <summary>
    /// Gets the attribute with the specified name under the name comparison.
    /// </summary>
    /// <param name="name">The attribute name.</param>
    /// <returns>The attribute, or null if none has the name.</returns>
    public SAttribute Attribute(string name)
    {
      for (int i = 0; i < this.attributes.Count; i++)
        if (this.attributes[i].Equals(name))
          return this.attributes[i];

      return null;
    }

    /// <summary>
    /// Appends the node as the last child, taking it out of its current parent. An element that
    /// gets a child is no longer empty.
    /// </summary>
    public void Add(SElement element)
    {
      Guard.ArgumentNotNull(element, "element");
      element.Detach();
      this.nodes.Add(element);
      element.Parent = this;
      this.IsEmpty = false;
    }

    /// <summary>
    /// Inserts the node as the first child, taking it out of its current parent. An element that
    /// gets a child is no longer empty.
    /// </summary>
    public void AddFirst(SElement element)
    {
      Guard.ArgumentNotNull(element, "element");
      element.Detach();
      this.nodes.Insert(element, 0);
      element.Parent = this;
      this.IsEmpty = false;
    }

    /// <summary>
    /// Inserts the node just before this one, taking it out of its current parent.
    /// </summary>
    public void AddBeforeSelf(SElement element)
    {
      Guard.ArgumentNotNull(element, "element");
      Debug.Assert(this.Parent != null);
      element.Detach();
      // Read after detaching: taking the node out of the same parent shifts this node.
      SElement parent = this.Parent;
      parent.Nodes.Insert(element, this.OrderIndex);
      element.Parent = parent;
    }

    /// <summary>
    /// Inserts the node just after this one, taking it out of its current parent.
    /// </summary>
    public void AddAfterSelf(SElement element)
    {
      Guard.ArgumentNotNull(element, "element");
      Debug.Assert(this.Parent != null);
      element.Detach();
      SElement parent = this.Parent;
      parent.Nodes.Insert(element, this.OrderIndex + 1);
      element.Parent = parent;
    }

    /// <summary>
    /// Moves the node to the specified position within its parent.
    /// </summary>
    public void Move(int position)
    {
      Debug.Assert(this.Parent != null);
      this.Parent.Nodes.Move(this.OrderIndex, position);
    }

    /// <summary>
    /// Moves the node to the end of the ancestor's child nodes.
    /// </summary>
    public void MoveToAncestor(SElement ancestor)
    {
      Guard.ArgumentNotNull(ancestor, "ancestor");
      ancestor.Add(this);
    }

    /// <summary>
    /// Takes the node out of its parent.
    /// </summary>
    public void Remove()
    {
      this.Detach();
      this.Parent = null;
    }

    /// <summary>
    /// Removes all child nodes.
    /// </summary>
    public void RemoveElements()
    {
      this.nodes.Clear();
    }

    /// <summary>
    /// Looks up the DTD name and declaration of the element's name.
    /// </summary>
    /// <param name="schema">The schema.</param>
    /// <param name="caseSensitive">Whether the name must match the DTD name's case.</param>
    public void InitializeDeclaration(DtdSchema schema, bool caseSensitive)
    {
      Guard.ArgumentNotNull(schema, "schema");
      this.DName = schema.Names[this.LocalName, caseSensitive];
      this.declaration = this.DName == null ? null : schema.GetElementDeclaration(this.DName);
    }

    /// <summary>
    /// Gets the content type of the declaration, Default when the element is undeclared.
    /// </summary>
    public DContentModelType ContentModelType()
    {
      return this.declaration == null ? DContentModelType.Default : this.declaration.ContentModel.ContentType;
    }

    /// <summary>
    /// Determines whether the declaration allows the end tag to be omitted; false when undeclared.
    /// </summary>
    public bool EndTagOptional()
    {
      return this.declaration != null && this.declaration.EndTagOptional;
    }

    /// <summary>
    /// Determines whether an inclusion of the element or of one of its ancestors admits the name in
    /// the element's content, with no exclusion on the way keeping it out (ISO 8879, 11.2.5). A
    /// declared content (EMPTY, CDATA, RCDATA) admits no inclusion.
    /// </summary>
    internal bool Includes(DName name)
    {
      if (this.ContentModelType() != DContentModelType.Default)
        return false;
      bool included = false;
      for (SElement element = this; element != null; element = element.Parent)
      {
        if (element.declaration == null)
          continue;
        DContentModel model = element.declaration.ContentModel;
        if (model.Exclusions != null && model.Exclusions.Contains(name))
          return false;
        included |= model.Inclusions.Contains(name);
      }
      return included;
    }

    /// <summary>
    /// Determines whether the node is an XML declaration, the processing instruction "xml".
    /// </summary>
    public bool IsXmlDeclaration()
    {
      return this.NodeType == SgmlNodeType.ProcessingInstruction
        && string.Equals(this.Name, "xml", System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Determines whether the element was built by the validator (ElementAssembler,
    /// AllocationHelper, RootElementValidator) rather than read from the source.
    /// </summary>
    public bool IsConstructedElement()
    {
      return this.constructed;
    }

    /// <summary>
    /// Gets the previous sibling that is not an inclusion, comment or whitespace.
    /// </summary>
    public SElement PreviousNonInclusionNode()
    {
      SElement node = this.PreviousNode;
      while (node != null && node.IsInclusionNode())
        node = node.PreviousNode;
      return node;
    }

    /// <summary>
    /// Gets the next sibling that is not an inclusion, comment or whitespace.
    /// </summary>
    public SElement NextNonInclusionNode()
    {
      SElement node = this.NextNode;
      while (node != null && node.IsInclusionNode())
        node = node.NextNode;
      return node;
    }

    /// <summary>
    /// Selects the first node that matches the XPath expression evaluated from this node.
    /// </summary>
    public SElement SelectElement(string xpath)
    {
      Guard.ArgumentNotNull(xpath, "xpath");
      return new SgmlNavigator(this).SelectElement(xpath);
    }

    /// <summary>
    /// Selects the nodes that match the XPath expression evaluated from this node.
    /// </summary>
    public IEnumerable<SElement> SelectElements(string xpath)
    {
      Guard.ArgumentNotNull(xpath, "xpath");
      return new SgmlNavigator(this).SelectElements(xpath);
    }

    /// <summary>
    /// Takes the node out of its parent's child nodes, if it is still there.
    /// </summary>
    private void Detach()
    {
      SElement parent = this.Parent;
      if (parent != null && object.ReferenceEquals(parent.Nodes[this.OrderIndex], this))
        parent.Nodes.RemoveAt(this.OrderIndex);
    }

    private bool IsInclusionNode()
    {
      switch (this.NodeType)
      {
        case SgmlNodeType.Comment:
        case SgmlNodeType.WhiteSpace:
        case SgmlNodeType.SignificantWhiteSpace:
          return true;
      }
      return this.DName == InclusionNode.Instance.Name;
    }

    /// <summary>
    /// Gets the path step of the node, e.g. "table[1]" or "text()[2]", counting the preceding
    /// siblings with the same node test.
    /// </summary>
    private string BuildStep()
    {
      string test = this.GetNodeTest();
      int position = 1;
      for (SElement node = this.PreviousNode; node != null; node = node.PreviousNode)
        if (node.GetNodeTest() == test)
          position++;

      return string.Format("{0}[{1}]", test, position);
    }

    private string GetNodeTest()
    {
      switch (this.NodeType)
      {
        case SgmlNodeType.Element:
          return this.Name;
        case SgmlNodeType.Comment:
          return "comment()";
        case SgmlNodeType.ProcessingInstruction:
          return "processing-instruction()";
        default:
          return "text()";
      }
    }

    #endregion
  }
}
