/*
 * A single shared model node that stands in for elements admitted by an inclusion rather than by
 * the content model. It is named ".INCLUSION", is optional, has order index -1, and has no parent,
 * children or declaration.
 */
using Engine.Dtd.Schema;
using System.Diagnostics;

namespace Engine.Sgml
{
  [DebuggerDisplay("{Name}")]
  sealed class InclusionNode : IModelGroupsNode, IModelGroupsElement
  {
    DName name = new DName(".INCLUSION");

    static InclusionNode instance;
    static InclusionNode()
    {
      Instance = new InclusionNode();
    }

    public static InclusionNode Instance
    {
      get { return instance; }
      private set { instance = value; }
    }

    public DModelGroups Parent { get { return null; } }
    public DName Name { get { return name; } }
    public DElementOccurrence Occurrence { get { return DElementOccurrence.Optional; } }
    public IModelGroupsNode FirstItem { get { return null; } }
    public int OrderIndex { get { return -1; } }
    public DElementDeclaration Declaration { get { return null; } }
  }
}
