using System.Diagnostics;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Yields the places around a block in the order they are tried: the item on its nearer side,
    /// the item on its far side, then its ancestor and each ancestor above it.
    /// </summary>
    internal sealed class TreeNodeIterator
    {
        private TreeNodeItem nearSide;
        private TreeNodeItem farSide;
        private TreeNodeItem current;
        private SElement ancestor;
        private int state;

        public TreeNodeItem Current
        {
            get { return current; }
        }

        public void Reset(SElement ancestor, ref TreeNodeItem nearSide, ref TreeNodeItem farSide)
        {
            Debug.Assert(ancestor != null);

            this.ancestor = ancestor;
            this.nearSide = nearSide;
            this.farSide = farSide;
            current = default(TreeNodeItem);
            state = 0;
        }

        public bool MoveNext()
        {
            // Items with no element are passed over.
            if (state == 0)
            {
                state = 1;
                if (nearSide.Element != null)
                {
                    current = nearSide;
                    return true;
                }
            }

            if (state == 1)
            {
                state = 2;
                if (farSide.Element != null)
                {
                    current = farSide;
                    return true;
                }
            }

            if (ancestor != null)
            {
                current = new TreeNodeItem { Element = ancestor, Location = TreeNodeLocation.Ancestor };
                ancestor = ancestor.Parent;
                return true;
            }

            current = default(TreeNodeItem);
            return false;
        }
    }
}
