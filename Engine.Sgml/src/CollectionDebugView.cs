using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Engine.Sgml
{
  /// <summary>
  /// Debugger view of a collection that shows its items as an array.
  /// </summary>
  internal sealed class CollectionDebugView<T>
  {
    private IEnumerable<T> collection;

    public CollectionDebugView(IEnumerable<T> collection)
    {
      Guard.ArgumentNotNull(collection, "collection");
      this.collection = collection;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
    public T[] Items
    {
      get { return this.collection.ToArray(); }
    }
  }
}
