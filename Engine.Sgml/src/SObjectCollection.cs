/*
 * A collection built on HwStack that keeps each item's OrderIndex equal to its slot. The insert
 * and move hooks write the new index, and the remove hook clears the slot and sets -1. It adds
 * linear lookups by string name, by DName, or by ElementMatcher equivalence. These cover the whole
 * collection or only the part before or after a position. Each search returns the first hit in
 * slot order, or default when nothing matches.
 */
using Engine.Dtd.Schema;
using Engine.Sgml.Matching;
using System;
using System.Diagnostics;
using System.Linq;

namespace Engine.Sgml
{
  [DebuggerNonUserCode]
  class SObjectCollection<TElement> : HwStack<TElement> where TElement : SObject
  {
    public SObjectCollection(int capacity, Func<TElement> generator)
      : base(capacity, generator) { }

    public bool Contains(string name)
    {
      for (int i = 0; i < this.Count; i++)
        if (this.items[i].Equals(name))
          return true;

      return false;
    }

    public bool Contains(TElement item)
    {
      for (int i = 0; i < this.Count; i++)
        if (ElementMatcher.Match(this.items[i], item))
          return true;

      return false;
    }

    public TElement this[string name]
    {
      get
      {
        SName sname;
        // A name that SName.TryGet rejects skips the scan and yields default.
        if (SName.TryGet(name, out sname))
        {
          for (int i = 0; i < this.Count; i++)
          {
            if (this.items[i].Name == sname)
              return this.items[i];
          }
        }
        return default(TElement);
      }
    }

    internal TElement this[DName name]
    {
      get
      {
        for (int i = 0; i < this.Count; i++)
          if (name == this.items[i].DName)
            return this.items[i];

        return default(TElement);
      }
    }

    protected override void OnInsertElement(TElement element, int index)
    {
      this.items[index] = element;
      element.OrderIndex = index;
    }

    protected override void OnMoveElement(TElement element, int index)
    {
      this.items[index] = element;
      element.OrderIndex = index;
    }

    protected override void OnRemoveElement(TElement element, int index)
    {
      this.items[index] = default(TElement);
      element.OrderIndex = -1;
    }

    /// <summary>
    /// Searches strictly after position, so the item at position is never returned. A position at
    /// or past the last slot gives default.
    /// </summary>
    internal TElement FindAfter(int position, TElement element)
    {
      for (int i = position + 1; i < this.Count; i++)
        if (ElementMatcher.Match(this.items[i], element))
          return this.items[i];

      return default(TElement);
    }

    internal TElement FindAfter(int position, DName name)
    {
      for (int i = position + 1; i < this.Count; i++)
        if (name == this.items[i].DName)
          return this.items[i];

      return default(TElement);
    }

    /// <summary>
    /// Searches from slot 0 up to but not including position, and returns the earliest match rather
    /// than the one nearest position.
    /// </summary>
    internal TElement FindBefore(int position, TElement element)
    {
      for (int i = 0; i < position; i++)
        if (ElementMatcher.Match(this.items[i], element))
          return this.items[i];

      return default(TElement);
    }

    internal bool ContainsAfter(int position, TElement element)
    {
      for (int i = position + 1; i < this.Count; i++)
        if (ElementMatcher.Match(this.items[i], element))
          return true;

      return false;
    }

    internal bool ContainsBefore(int position, TElement element)
    {
      for (int i = 0; i < position; i++)
        if (ElementMatcher.Match(this.items[i], element))
          return true;

      return false;
    }

    /// <summary>
    /// Like ContainsBefore, but starts at start instead of 0; start is inclusive and position
    /// exclusive.
    /// </summary>
    internal bool ContainsBefore(int position, int start, TElement element)
    {
      for (int i = start; i < position; i++)
        if (ElementMatcher.Match(this.items[i], element))
          return true;

      return false;
    }

    /// <summary>
    /// A position at or past Count gives false instead of reading an unused slot.
    /// </summary>
    internal bool Exists(int position, DName name)
    {
      if (position < this.Count)
        return this.items[position].DName == name;
      else
        return false;
    }

    internal bool Exists(int position, SgmlNodeType type)
    {
      if (position < this.Count)
        return this.items[position].NodeType == type;
      else
        return false;
    }

    internal bool Exists(int position, TElement element)
    {
      if (position < this.Count)
        return ElementMatcher.Match(this.items[position], element);
      else
        return false;
    }
  }
}
