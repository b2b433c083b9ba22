/*
 * Records one matching step: the entity matched (an element with its model, a bare element, a
 * nested match or a bare model) and whether it counted as a success. The model-with-element
 * constructor always marks success. Bare elements and bare models are failures, and a nested match
 * carries the caller's flag.
 */
using Engine.Dtd.Schema;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Engine.Sgml.Matching
{
  [StructLayout(LayoutKind.Auto)]
  [DebuggerDisplay("{Entity.Element} ({StartIndex}-{EndIndex}) Success = {Success}")]
  struct Capture
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    CaptureEntity entity;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool success;
    internal Capture(IModelGroupsNode model, SElement element)
    {
      entity = new CaptureEntity(model, element);
      success = true;
    }
    internal Capture(SElement element)
    {
      entity = new CaptureEntity(element);
      success = false;
    }
    internal Capture(Match match, bool success)
    {
      entity = new CaptureEntity(match);
      this.success = success;
    }
    internal Capture(IModelGroupsNode model)
    {
      entity = new CaptureEntity(model);
      success = false;
    }

    public CaptureEntity Entity
    {
      get { return entity; }
    }
    public bool Success
    {
      get { return success; }
    }

    /// <summary>
    /// An element occupies one position, so StartIndex and EndIndex both give its OrderIndex. A
    /// nested match gives its own bounds, and any other entity gives 0.
    /// </summary>
    public int StartIndex
    {
      get
      {
        if (entity.IsElement)
          return entity.Element.OrderIndex;
        else if (entity.IsModelMatch)
          return entity.Match.StartIndex;
        else
          return 0;
      }
    }
    public int EndIndex
    {
      get
      {
        if (entity.IsElement)
          return entity.Element.OrderIndex;
        else if (entity.IsModelMatch)
          return entity.Match.EndIndex;
        else
          return 0;
      }
    }
  }
}
