using Engine.Dtd.Schema;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace Engine.Sgml
{
  /// <summary>
  /// Name of an SGML node. There is one shared instance per exact (case-sensitive) string, so
  /// names are compared by reference; every string of a name is atomized in <see cref="NameTable"/>.
  /// </summary>
  [DebuggerDisplay("{name}")]
  public sealed class SName
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly XmlNameTable nameTable = new NameTable();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly Dictionary<string, SName> names = new Dictionary<string, SName>(StringComparer.Ordinal);

    /// <summary>
    /// The empty name of unnamed nodes such as text and comments.
    /// </summary>
    public static readonly SName Empty = Get(string.Empty);

    private readonly string name;
    private readonly string localName;
    private readonly string prefix;

    private SName(string name)
    {
      // A name such as "o:p" has the prefix "o" and the local name "p"; a name without a colon
      // is its own local name.
      int colon = name.IndexOf(':');
      this.name = nameTable.Add(name);
      this.localName = colon < 0 ? this.name : nameTable.Add(name.Substring(colon + 1));
      this.prefix = colon < 0 ? string.Empty : nameTable.Add(name.Substring(0, colon));
    }

    /// <summary>
    /// Gets the name table in which every name, local name and prefix is atomized.
    /// </summary>
    public static XmlNameTable NameTable
    {
      get { return nameTable; }
    }

    /// <summary>
    /// Gets the part of the name after the colon, or the whole name when it has no prefix.
    /// </summary>
    public string LocalName
    {
      get { return this.localName; }
    }

    /// <summary>
    /// Gets the part of the name before the colon, or an empty string when there is none.
    /// </summary>
    public string Prefix
    {
      get { return this.prefix; }
    }

    /// <summary>
    /// Gets the shared instance of the name, creating it on first use.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>The shared name, or null for null.</returns>
    public static SName Get(string name)
    {
      if (name == null)
        return null;

      lock (names)
      {
        SName sname;
        if (!names.TryGetValue(name, out sname))
        {
          sname = new SName(name);
          names.Add(name, sname);
        }
        return sname;
      }
    }

    /// <summary>
    /// Gets the shared instance of the name of a DTD name.
    /// </summary>
    /// <param name="name">The DTD name.</param>
    /// <returns>The shared name, or null for null.</returns>
    public static SName Get(DName name)
    {
      if (object.ReferenceEquals(name, null))
        return null;

      return Get(name.ToString());
    }

    /// <summary>
    /// Gets the shared instance of the name without creating one.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="result">The shared name, or null when the name was never created.</param>
    /// <returns>true if the name exists; otherwise, false.</returns>
    public static bool TryGet(string name, out SName result)
    {
      if (name == null)
      {
        result = null;
        return false;
      }

      lock (names)
        return names.TryGetValue(name, out result);
    }

    public static implicit operator SName(string name)
    {
      return Get(name);
    }

    public static implicit operator string(SName name)
    {
      return object.ReferenceEquals(name, null) ? null : name.name;
    }

    public override string ToString()
    {
      return this.name;
    }
  }
}
