using System.Diagnostics;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Yields the places around a block in the order they are tried: the item before its begin,
    /// the item after its end, then its ancestor and each ancestor above it.
    /// </summary>
    internal sealed class TreeNodeIterator
    {
        private TreeNodeItem beforeBegin;
        private TreeNodeItem afterEnd;
        private TreeNodeItem current;
        private SElement ancestor;
        private int state;

        public TreeNodeItem Current
        {
            get { return current; }
        }

        public void Reset(SElement ancestor, ref TreeNodeItem beforeBegin, ref TreeNodeItem afterEnd)
        {
            Debug.Assert(ancestor != null);

            this.ancestor = ancestor;
            this.beforeBegin = beforeBegin;
            this.afterEnd = afterEnd;
            current = default(TreeNodeItem);
            state = 0;
        }

        public bool MoveNext()
        {
            // Items with no element are passed over.
            if (state == 0)
            {
                state = 1;
                if (beforeBegin.Element != null)
                {
                    current = beforeBegin;
                    return true;
                }
            }

            if (state == 1)
            {
                state = 2;
                if (afterEnd.Element != null)
                {
                    current = afterEnd;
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
