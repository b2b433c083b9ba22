using Engine.Dtd.Schema;
using System;
using System.Diagnostics;

namespace Engine.Sgml
{
  /// <summary>
  /// Base of the nodes of an SGML tree: elements, text and other nodes (SElement) and attributes
  /// (SAttribute).
  /// </summary>
  [DebuggerDisplay("{NodeType} {Name}")]
  public abstract class SObject
  {
    /// <summary>
    /// Gets or sets the name of the node; unnamed nodes such as text have SName.Empty.
    /// </summary>
    public SName Name { get; set; }

    /// <summary>
    /// Gets or sets the name of the node in the DTD, or null when the schema does not know it.
    /// </summary>
    public DName DName { get; set; }

    /// <summary>
    /// Gets or sets the type of the node.
    /// </summary>
    public SgmlNodeType NodeType { get; set; }

    /// <summary>
    /// Gets or sets the value of the node: the text of text nodes, the value of attributes.
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// Gets or sets the element that holds the node.
    /// </summary>
    public SElement Parent { get; set; }

    /// <summary>
    /// Gets the position of the node in its parent's collection, or -1 once removed. The
    /// collection keeps it.
    /// </summary>
    public int OrderIndex { get; internal set; }

    /// <summary>
    /// Gets or sets the line number where the node starts.
    /// </summary>
    public int LineNumber { get; set; }

    /// <summary>
    /// Gets or sets the position in the line where the node starts.
    /// </summary>
    public int LinePosition { get; set; }

    /// <summary>
    /// Gets the name with its prefix removed, or an empty string for an unnamed node.
    /// </summary>
    public string LocalName
    {
      get { return this.Name == null ? string.Empty : this.Name.LocalName; }
    }

    /// <summary>
    /// Gets the prefix of the name, or an empty string when there is none.
    /// </summary>
    public string Prefix
    {
      get { return this.Name == null ? string.Empty : this.Name.Prefix; }
    }

    /// <summary>
    /// Gets the comparison used for names that the schema does not resolve.
    /// </summary>
    public static StringComparison NameComparisonType
    {
      get { return StringComparison.OrdinalIgnoreCase; }
    }

    /// <summary>
    /// Gets the next node in the parent's collection, or null for the last one.
    /// </summary>
    public abstract SObject NextNode { get; }

    /// <summary>
    /// Determines whether the node has the specified name under the name comparison.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>true if the names are equal; otherwise, false.</returns>
    public bool Equals(string name)
    {
      return string.Equals(this.Name, name, NameComparisonType);
    }

    /// <summary>
    /// Resets every field, so a node handed back by Push can be filled again. OrderIndex is kept
    /// because the collection sets it.
    /// </summary>
    public virtual void Clear()
    {
      this.Name = SName.Empty;
      this.DName = null;
      this.NodeType = SgmlNodeType.None;
      this.Value = null;
      this.Parent = null;
      this.LineNumber = 0;
      this.LinePosition = 0;
    }

    /// <summary>
    /// Gets the position of the node as text for messages.
    /// </summary>
    /// <returns>The position, for example "Ln 7 Col 3".</returns>
    public string Context()
    {
      return string.Format("Ln {0} Col {1}", this.LineNumber, this.LinePosition);
    }
  }
}
