using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Engine.Sgml.XPath
{
  /// <summary>
  /// XPath navigator over an SGML tree. The document node is the XPath root; elements,
  /// attributes, text, whitespace, comments and processing instructions are XPath nodes, while
  /// document type declarations and end tags are left out. Names have no namespace.
  /// </summary>
  [DebuggerDisplay("{NodeType} {Name}")]
  public class SgmlNavigator : XPathNavigator
  {
    /// <summary>
    /// The current node, or the owner of the current attribute.
    /// </summary>
    private SElement element;

    /// <summary>
    /// The current attribute, or null when the navigator is on a node.
    /// </summary>
    private SAttribute attribute;

    /// <summary>
    /// Creates a navigator positioned on the specified node.
    /// </summary>
    /// <param name="element">The node to start at.</param>
    public SgmlNavigator(SElement element)
    {
      Guard.ArgumentNotNull(element, "element");
      this.element = element;
    }

    private SgmlNavigator(SElement element, SAttribute attribute)
    {
      this.element = element;
      this.attribute = attribute;
    }

    #region Select

    /// <summary>
    /// Selects the first node that matches the expression, evaluated from the current node.
    /// </summary>
    /// <returns>The element or other node, or null if nothing matches or the match is an attribute.</returns>
    public SElement SelectElement(string xpath)
    {
      XPathNavigator node = this.SelectSingleNode(XPathExpression.Compile(xpath));
      return node == null ? null : node.UnderlyingObject as SElement;
    }

    /// <summary>
    /// Selects the first attribute that matches the expression, evaluated from the current node.
    /// </summary>
    public SAttribute SelectAttribute(string xpath)
    {
      XPathNavigator node = this.SelectSingleNode(XPathExpression.Compile(xpath));
      return node == null ? null : node.UnderlyingObject as SAttribute;
    }

    /// <summary>
    /// Selects the nodes that match the expression, evaluated from the current node. The result is
    /// collected at once, so the tree may be changed while it is enumerated.
    /// </summary>
    public IEnumerable<SElement> SelectElements(string xpath)
    {
      return SelectObjects<SElement>(xpath);
    }

    /// <summary>
    /// Selects the attributes that match the expression, evaluated from the current node.
    /// </summary>
    public IEnumerable<SAttribute> SelectAttributes(string xpath)
    {
      return SelectObjects<SAttribute>(xpath);
    }

    private IEnumerable<T> SelectObjects<T>(string xpath) where T : SObject
    {
      var result = new List<T>();
      XPathNodeIterator iterator = this.Select(XPathExpression.Compile(xpath));
      while (iterator.MoveNext())
      {
        T node = iterator.Current.UnderlyingObject as T;
        if (node != null)
          result.Add(node);
      }
      return result;
    }

    #endregion

    #region XPathNavigator

    public override object UnderlyingObject
    {
      get { return this.attribute == null ? (object)this.element : this.attribute; }
    }

    public override XPathNavigator Clone()
    {
      return new SgmlNavigator(this.element, this.attribute);
    }

    public override XmlNameTable NameTable
    {
      get { return SName.NameTable; }
    }

    public override string BaseURI
    {
      get { return string.Empty; }
    }

    public override string NamespaceURI
    {
      get { return string.Empty; }
    }

    public override string LocalName
    {
      get
      {
        if (this.attribute != null)
          return this.attribute.LocalName;
        return HasName(this.element) ? this.element.LocalName : string.Empty;
      }
    }

    public override string Name
    {
      get
      {
        if (this.attribute != null)
          return this.attribute.Name;
        return HasName(this.element) ? (string)this.element.Name : string.Empty;
      }
    }

    /// <summary>
    /// Always an empty string: no prefix is bound to a namespace, so writers fed by the navigator
    /// (OuterXml) write local names only.
    /// </summary>
    public override string Prefix
    {
      get { return string.Empty; }
    }

    public override XPathNodeType NodeType
    {
      get
      {
        if (this.attribute != null)
          return XPathNodeType.Attribute;
        return GetNodeType(this.element);
      }
    }

    public override bool IsEmptyElement
    {
      get
      {
        return this.attribute == null
          && this.element.NodeType == SgmlNodeType.Element
          && !HasExposedNodes(this.element);
      }
    }

    /// <summary>
    /// Gets the string value: the value of an attribute or of a text-like node, or the text of
    /// all descendants of an element or the root.
    /// </summary>
    public override string Value
    {
      get
      {
        if (this.attribute != null)
          return this.attribute.Value ?? string.Empty;

        switch (this.element.NodeType)
        {
          case SgmlNodeType.Document:
          case SgmlNodeType.Element:
            var builder = new StringBuilder();
            AppendText(this.element, builder);
            return builder.ToString();
          default:
            return this.element.Value ?? string.Empty;
        }
      }
    }

    public override bool IsSamePosition(XPathNavigator other)
    {
      var navigator = other as SgmlNavigator;
      return navigator != null
        && object.ReferenceEquals(navigator.element, this.element)
        && object.ReferenceEquals(navigator.attribute, this.attribute);
    }

    public override bool MoveTo(XPathNavigator other)
    {
      var navigator = other as SgmlNavigator;
      if (navigator == null || !object.ReferenceEquals(navigator.element.Root, this.element.Root))
        return false;

      this.element = navigator.element;
      this.attribute = navigator.attribute;
      return true;
    }

    public override bool MoveToFirstAttribute()
    {
      if (this.attribute != null || this.element.NodeType != SgmlNodeType.Element)
        return false;

      SAttribute first = NextExposedAttribute(this.element.FirstAttribute);
      if (first == null)
        return false;

      this.attribute = first;
      return true;
    }

    public override bool MoveToNextAttribute()
    {
      if (this.attribute == null)
        return false;

      SAttribute next = NextExposedAttribute(this.attribute.NextAttribute);
      if (next == null)
        return false;

      this.attribute = next;
      return true;
    }

    public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
    {
      return false;
    }

    public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
    {
      return false;
    }

    public override bool MoveToFirstChild()
    {
      return this.attribute == null && this.MoveToExposed(this.element.FirstNode, false);
    }

    public override bool MoveToNext()
    {
      return this.attribute == null && this.MoveToExposed(this.element.NextNode, false);
    }

    public override bool MoveToPrevious()
    {
      return this.attribute == null && this.MoveToExposed(this.element.PreviousNode, true);
    }

    /// <summary>
    /// Moves to the first exposed node from the specified one on, going backward or forward
    /// through the siblings.
    /// </summary>
    private bool MoveToExposed(SElement node, bool backward)
    {
      for (; node != null; node = backward ? node.PreviousNode : node.NextNode)
      {
        if (IsExposed(node))
        {
          this.element = node;
          return true;
        }
      }
      return false;
    }

    public override bool MoveToParent()
    {
      if (this.attribute != null)
      {
        this.attribute = null;
        return true;
      }

      if (this.element.Parent == null)
        return false;

      this.element = this.element.Parent;
      return true;
    }

    public override void MoveToRoot()
    {
      this.attribute = null;
      this.element = this.element.Root;
    }

    public override bool MoveToId(string id)
    {
      return false;
    }

    /// <summary>
    /// Compares document order through the positions the node collections keep, instead of
    /// walking siblings.
    /// </summary>
    public override XmlNodeOrder ComparePosition(XPathNavigator other)
    {
      var navigator = other as SgmlNavigator;
      if (navigator == null)
        return XmlNodeOrder.Unknown;

      SElement x = this.element;
      SElement y = navigator.element;
      if (object.ReferenceEquals(x, y))
      {
        if (object.ReferenceEquals(this.attribute, navigator.attribute))
          return XmlNodeOrder.Same;
        // An element comes before its attributes.
        if (this.attribute == null)
          return XmlNodeOrder.Before;
        if (navigator.attribute == null)
          return XmlNodeOrder.After;
        return this.attribute.OrderIndex < navigator.attribute.OrderIndex ? XmlNodeOrder.Before : XmlNodeOrder.After;
      }

      int depthX = GetDepth(x);
      int depthY = GetDepth(y);
      while (depthX > depthY)
      {
        x = x.Parent;
        depthX--;
      }
      while (depthY > depthX)
      {
        y = y.Parent;
        depthY--;
      }

      // One node is an ancestor of the other; the ancestor and its attributes come first.
      if (object.ReferenceEquals(x, y))
        return object.ReferenceEquals(x, this.element) ? XmlNodeOrder.Before : XmlNodeOrder.After;

      while (!object.ReferenceEquals(x.Parent, y.Parent))
      {
        x = x.Parent;
        y = y.Parent;
      }

      if (x.Parent == null)
        return XmlNodeOrder.Unknown;
      return x.OrderIndex < y.OrderIndex ? XmlNodeOrder.Before : XmlNodeOrder.After;
    }

    #endregion

    #region Helpers

    private static XPathNodeType GetNodeType(SElement node)
    {
      switch (node.NodeType)
      {
        case SgmlNodeType.Document:
          return XPathNodeType.Root;
        case SgmlNodeType.Element:
          return XPathNodeType.Element;
        case SgmlNodeType.WhiteSpace:
          return XPathNodeType.Whitespace;
        case SgmlNodeType.SignificantWhiteSpace:
          return XPathNodeType.SignificantWhitespace;
        case SgmlNodeType.Comment:
          return XPathNodeType.Comment;
        case SgmlNodeType.ProcessingInstruction:
          return XPathNodeType.ProcessingInstruction;
        case SgmlNodeType.Text:
        case SgmlNodeType.CData:
        case SgmlNodeType.CDataSection:
        case SgmlNodeType.Condition:
          return XPathNodeType.Text;
      }
      throw new InvalidOperationException("Unknown the node type of an element.");
    }

    /// <summary>
    /// Only elements and processing instructions have names in XPath.
    /// </summary>
    private static bool HasName(SElement node)
    {
      return node.NodeType == SgmlNodeType.Element || node.NodeType == SgmlNodeType.ProcessingInstruction;
    }

    /// <summary>
    /// Document type declarations, end tags and untyped nodes are not XPath nodes.
    /// </summary>
    private static bool IsExposed(SElement node)
    {
      switch (node.NodeType)
      {
        case SgmlNodeType.None:
        case SgmlNodeType.DocumentType:
        case SgmlNodeType.EndElement:
        case SgmlNodeType.Attribute:
        case SgmlNodeType.Document:
          return false;
      }
      return true;
    }

    private static bool HasExposedNodes(SElement node)
    {
      for (SElement child = node.FirstNode; child != null; child = child.NextNode)
        if (IsExposed(child))
          return true;
      return false;
    }

    /// <summary>
    /// Skips namespace declarations, which are not attributes in XPath.
    /// </summary>
    private static SAttribute NextExposedAttribute(SAttribute attribute)
    {
      while (attribute != null && attribute.IsNamespace())
        attribute = attribute.NextAttribute;
      return attribute;
    }

    private static void AppendText(SElement node, StringBuilder builder)
    {
      for (SElement child = node.FirstNode; child != null; child = child.NextNode)
      {
        if (!IsExposed(child))
          continue;

        switch (GetNodeType(child))
        {
          case XPathNodeType.Element:
            AppendText(child, builder);
            break;
          case XPathNodeType.Text:
          case XPathNodeType.Whitespace:
          case XPathNodeType.SignificantWhitespace:
            builder.Append(child.Value);
            break;
        }
      }
    }

    private static int GetDepth(SElement node)
    {
      int depth = 0;
      for (SElement parent = node.Parent; parent != null; parent = parent.Parent)
        depth++;
      return depth;
    }

    #endregion
  }
}
