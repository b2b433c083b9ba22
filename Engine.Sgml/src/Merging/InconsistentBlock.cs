using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Engine.Sgml.Merging
{
    /// <summary>
    /// A run of elements of one ancestor that do not fit its content model. A place found for the
    /// block is only recorded by AppendBefore, AppendAfter, InsertAtStart or InsertAtEnd; Relocate
    /// moves the elements there and empties the block.
    /// </summary>
    [DebuggerDisplay("Ancestor = {Ancestor.Name} Count = {Count}")]
    internal sealed class InconsistentBlock
    {
        private SElement ancestor;
        private List<SElement> elements = new List<SElement>();
        private Action relocation;

        public InconsistentBlock(SElement ancestor)
        {
            Guard.ArgumentNotNull(ancestor, "ancestor");

            this.ancestor = ancestor;
        }

        public SElement Ancestor
        {
            get { return ancestor; }
        }

        public int Count
        {
            get { return elements.Count; }
        }

        public SElement this[int index]
        {
            get { return elements[index]; }
        }

        public SElement FirstElement
        {
            get { return elements.Count == 0 ? null : elements[0]; }
        }

        public SElement LastElement
        {
            get { return elements.Count == 0 ? null : elements[elements.Count - 1]; }
        }

        public int StartIndex
        {
            get { return elements.Count == 0 ? -1 : FirstElement.OrderIndex; }
        }

        public int EndIndex
        {
            get { return elements.Count == 0 ? -1 : LastElement.OrderIndex; }
        }

        /// <summary>
        /// An element can join the block if it is a child of the block's ancestor that directly
        /// follows the last element in it, comments and whitespace aside.
        /// </summary>
        public bool CanAddElement(SElement element)
        {
            return object.ReferenceEquals(element.Parent, ancestor) &&
                (elements.Count == 0 || object.ReferenceEquals(LastElement.NextNonInclusionNode(), element));
        }

        public void Add(SElement element)
        {
            Debug.Assert(CanAddElement(element));

            elements.Add(element);
        }

        internal void RemoveAt(int index)
        {
            elements.RemoveAt(index);
        }

        /// <summary>
        /// The block is to go before the element, in the element's parent.
        /// </summary>
        public void AppendBefore(SElement element)
        {
            relocation = () =>
            {
                for (int i = 0; i < elements.Count; i++)
                    element.AddBeforeSelf(elements[i]);
            };
        }

        /// <summary>
        /// The block is to go after the element, in the element's parent.
        /// </summary>
        public void AppendAfter(SElement element)
        {
            relocation = () =>
            {
                SElement previous = element;
                for (int i = 0; i < elements.Count; i++)
                {
                    previous.AddAfterSelf(elements[i]);
                    previous = elements[i];
                }
            };
        }

        /// <summary>
        /// The block is to go first in the element.
        /// </summary>
        public void InsertAtStart(SElement element)
        {
            relocation = () =>
            {
                for (int i = elements.Count - 1; i >= 0; i--)
                    element.AddFirst(elements[i]);
            };
        }

        /// <summary>
        /// The block is to go last in the element.
        /// </summary>
        public void InsertAtEnd(SElement element)
        {
            relocation = () =>
            {
                for (int i = 0; i < elements.Count; i++)
                    element.Add(elements[i]);
            };
        }

        /// <summary>
        /// Moves the elements to the place recorded for the block, which leaves the block empty
        /// under the elements' new parent. A block with no place recorded stays as it is.
        /// </summary>
        public void Relocate()
        {
            if (relocation == null || elements.Count == 0)
                return;

            relocation();
            relocation = null;
            ancestor = elements[0].Parent;
            elements.Clear();
        }

        public void Clear()
        {
            relocation = null;
            elements.Clear();
        }
    }
}
