using Engine.Dtd.Schema;
using System;
using System.Diagnostics;

namespace Engine.Sgml
{
  /// <summary>
  /// Attribute of an SGML element.
  /// </summary>
  [DebuggerDisplay("{Name} = {Value}")]
  public class SAttribute : SObject
  {
    /// <summary>
    /// The namespaces bound to the reserved prefixes "xml" and "xmlns".
    /// </summary>
    private const string XmlNamespace = "http://www.w3.org/XML/1998/namespace";
    private const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";

    /// <summary>
    /// Creates an empty attribute; the attribute collections use it as their generator.
    /// </summary>
    internal SAttribute()
    {
      this.Clear();
    }

    /// <summary>
    /// Gets the next attribute of the element, or null for the last one.
    /// </summary>
    public SAttribute NextAttribute
    {
      get
      {
        if (this.Parent == null || this.OrderIndex < 0)
          return null;
        return this.Parent.Attributes[this.OrderIndex + 1];
      }
    }

    /// <summary>
    /// Gets the next attribute of the element, or null for the last one.
    /// </summary>
    public override SAttribute NextNode
    {
      get { return this.NextAttribute; }
    }

    /// <summary>
    /// Clears the attribute and gives it the specified name.
    /// </summary>
    /// <param name="name">The attribute name.</param>
    public void Reset(string name)
    {
      // Line information is kept: the reader sets it before the name is known.
      int lineNumber = this.LineNumber;
      int linePosition = this.LinePosition;
      this.Clear();
      this.Name = name;
      this.LineNumber = lineNumber;
      this.LinePosition = linePosition;
    }

    /// <summary>
    /// Looks up the DTD name of the attribute's name.
    /// </summary>
    /// <param name="schema">The schema.</param>
    /// <param name="caseSensitive">Whether the name must match the DTD name's case.</param>
    public void InitializeDeclaration(DtdSchema schema, bool caseSensitive)
    {
      Guard.ArgumentNotNull(schema, "schema");
      this.DName = schema.Names[this.LocalName, caseSensitive];
    }

    /// <summary>
    /// Determines whether the attribute declares a namespace: "xmlns" or "xmlns:prefix".
    /// </summary>
    public bool IsNamespace()
    {
      return string.Equals(this.Name, "xmlns", StringComparison.Ordinal)
        || string.Equals(this.Prefix, "xmlns", StringComparison.Ordinal);
    }

    /// <summary>
    /// Determines whether a namespace name cannot be bound by a declaration: the empty name
    /// (a prefix cannot be undeclared) and the reserved namespaces of "xml" and "xmlns".
    /// </summary>
    /// <param name="value">The value of the namespace declaration.</param>
    public static bool NamespaceReserved(string value)
    {
      return string.IsNullOrEmpty(value)
        || string.Equals(value, XmlNamespace, StringComparison.Ordinal)
        || string.Equals(value, XmlnsNamespace, StringComparison.Ordinal);
    }

    public static explicit operator string(SAttribute attribute)
    {
      return object.ReferenceEquals(attribute, null) ? null : attribute.Value;
    }
  }
}
