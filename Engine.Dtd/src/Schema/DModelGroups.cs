using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Text;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Provides access to a list of DTD element declarations.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    [DebuggerNonUserCode]
    public sealed class DModelGroups : IModelGroupsNode, IEnumerable<DElement>
    {
        /// <summary>
        /// Shared instance; anything added to it would be seen by every user.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
        internal static readonly DModelGroups Empty = new DModelGroups();

        /// <summary>
        /// Holds DElement leaves and nested DModelGroups in the order they are written.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        private List<IModelGroupsNode> elements;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DModelGroups parent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int orderIndex;
        private DElementOccurrence occurrence;
        private DGroupOrderType orderType;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DModelGroups"/> class.
        /// </summary>
        internal DModelGroups()
        {
            elements = new List<IModelGroupsNode>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DModelGroups"/> class.
        /// </summary>
        /// <param name="order">Specifies the order type of elements in the current group.</param>
        /// <param name="occurrence">Specifies the occurrence type of the current group.</param>
        public DModelGroups(DGroupOrderType order, DElementOccurrence occurrence)
            : this()
        {
            OrderType = order;
            Occurrence = occurrence;
        }

        /// <summary>
        /// Appends the specified model groups to the end of the current collection.
        /// </summary>
        /// <param name="group">A model groups which should be appended.</param>
        /// <exception cref="System.ArgumentException">The specified model groups are empty.</exception>
        /// <exception cref="System.ArgumentNullException">The group parameter is null.</exception>
        public void Add(DModelGroups group)
        {
            // Appending goes through Insert, so the same null, empty and range checks apply.
            Insert(group, Count);
        }

        /// <summary>
        /// Inserts the specified model groups to the specified position the current collection.
        /// </summary>
        /// <param name="group">A model groups which should be inserted.</param>
        /// <param name="index">An index at which the specified model groups should be inserted.</param>
        /// <exception cref="System.ArgumentException">The specified model groups are empty.</exception>
        /// <exception cref="System.ArgumentNullException">The group parameter is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The index is out of the range.</exception>
        public void Insert(DModelGroups group, int index)
        {
            Guard.ArgumentNotNull(group, "group");

            if (group.Count == 0)
                throw new ArgumentException("The model groups does not contain any elements.");

            if (index < 0 || index > Count)
                throw new ArgumentOutOfRangeException("index", "The value must be more than or equal zero and less than count of elements.");

            // The checks above run before the group is detached, so a rejected call leaves it in
            // its old parent. A group moved within this collection leaves a gap before the index.
            if (group.parent != null)
            {
                if (group.parent == this && group.orderIndex < index)
                    index--;
                group.parent.Remove(group);
            }

            group.parent = this;
            elements.Insert(index, group);
            SetOrderIndexes(index);
        }

        /// <summary>
        /// Appends the specified element declaration to the end of the current collection.
        /// </summary>
        /// <param name="element">An element which should be appended to the end of the collection.</param>
        /// <exception cref="System.ArgumentNullException">The element parameter is null.</exception>
        public void Add(DElement element)
        {
            Insert(element, Count);
        }

        /// <summary>
        /// Inserts the specified element declaration to the collection at the specified position.
        /// </summary>
        /// <param name="element">An element which should be inserted in the collection.</param>
        /// <param name="index">An index at which the specified element should be inserted.</param>
        /// <exception cref="System.ArgumentNullException">The element parameter is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The index is out of the range.</exception>
        public void Insert(DElement element, int index)
        {
            Guard.ArgumentNotNull(element, "element");

            if (index < 0 || index > Count)
                throw new ArgumentOutOfRangeException("index", "The value must be more than or equal zero and less than count of elements.");

            // The index check runs first, so an out-of-range index leaves the element attached
            // where it was. An element moved within this collection leaves a gap before the index.
            if (element.Parent == this && element.OrderIndex < index)
                index--;
            element.Remove();
            element.SetParent(this);
            elements.Insert(index, element);
            SetOrderIndexes(index);
        }

        /// <summary>
        /// Sets the order index of each item from the specified position to its position.
        /// </summary>
        private void SetOrderIndexes(int start)
        {
            for (int i = start; i < elements.Count; i++)
            {
                DModelGroups group = elements[i] as DModelGroups;
                if (group != null)
                    group.orderIndex = i;
                else
                    ((DElement)elements[i]).SetOrderIndex(i);
            }
        }

        /// <summary>
        /// Determines whether the current model contains the specified element or a model group.
        /// </summary>
        /// <param name="item">A model group item.</param>
        /// <returns>
        /// <c>true</c> if the current model contains the specified element or a model group; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(IModelGroupsElement item)
        {
            // Matches by reference and only among direct children; nested groups are not searched.
            for (int i = 0; i < elements.Count; i++)
                if (ReferenceEquals(elements[i], item)) return true;
            return false;
        }

        /// <summary>
        /// Removes the first occurrence of a specific object.
        /// </summary>
        /// <param name="item">The object to remove.</param>
        /// <returns>
        /// true if item was successfully removed; otherwise, false.
        /// </returns>
        public bool Remove(IModelGroupsElement item)
        {
            // Removes only the first reference match among direct children. The removed item's
            // parent and order index are not changed here; the items after it move up.
            for (int i = 0; i < Count; i++)
                if (ReferenceEquals(elements[i], item))
                {
                    elements.RemoveAt(i);
                    SetOrderIndexes(i);
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Returns value indicating whether the current model element contains the specified name.
        /// </summary>
        /// <param name="name">A name of element or model group.</param>
        /// <returns>true if the strings are equal; otherwise, false. </returns>
        internal bool Contains(DName name)
        {
            if (Count == 0)
                return false;

            // find root model group
            if (parent == null)
            {
                // At the root the search follows the NextGroupItem chain instead of recursing
                // through elements.
                for (IModelGroupsNode item = NextGroupItem(); item != null; item = item.NextGroupItem())
                    if (item.Name == name)
                        return true;
                return false;
            }

            foreach (IModelGroupsNode item in elements)
            {
                if (item.IsModelGroups())
                {
                    // A nested group is reached through its first item's Parent, which Insert set
                    // to that group. The search recurses to every depth.
                    if ((item.FirstItem.Parent).Contains(name))
                        return true;
                }
                else
                    if (item.Name == name)
                        return true;
            }
            
            return false;
        }

        /// <summary>
        /// Returns the first element of the current model groups in the depth-first order.
        /// </summary>
        /// <returns>The first element or null if the model groups are empty.</returns>
        internal IModelGroupsNode NextGroupItem()
        {
            return ModelGroupsNodeExtension.NextGroupItem(this);
        }

        /// <summary>
        /// Gets the number of elements or model groups contained in the collection.
        /// </summary>
        /// <value>The number of items contained in the collection.</value>
        public int Count { get { return elements.Count; } }

        internal IModelGroupsNode this[int index]
        {
            get { return elements[index]; }
        }

        internal IModelGroupsNode this[DName name]
        {
            get
            {
                // Nested groups report a null Name, so without this return a null lookup could
                // match a group. Only direct children are searched, and the first match wins.
                if (name == null)
                    return null;

                for (int i = 0; i < elements.Count; i++)
                    if (elements[i].Name == name)
                        return elements[i];
                return null;
            }
        }

        /// <summary>
        /// Gets the order type of the current group.
        /// </summary>
        /// <value>A value of <see cref="DGroupOrderType"/>.</value>
        public DGroupOrderType OrderType { get => orderType; internal set => orderType = value; }

        /// <summary>
        /// Gets the element occurrence type.
        /// </summary>
        /// <value>A value of <see cref="DElementOccurrence"/>.</value>
        public DElementOccurrence Occurrence { get => occurrence; internal set => occurrence = value; }

        DName IModelGroupsElement.Name
        {
            // Groups have no name, so name lookups see null for every nested group.
            get { return null; }
        }

        DElementOccurrence IModelGroupsElement.Occurrence
        {
            get { return Occurrence; }
        }

        DModelGroups IModelGroupsElement.Parent { get { return parent; } }

        DElementDeclaration IModelGroupsNode.Declaration
        {
            get { return null; }
        }

        IModelGroupsNode IModelGroupsNode.FirstItem
        {
            get
            {
                if (Count > 0)
                    return elements[0];
                return null;
            }
        }

        int IModelGroupsNode.OrderIndex
        {
            get { return orderIndex; }
        }

        /// <summary>
        /// Null when the group is empty; gives the same result as the explicit
        /// IModelGroupsNode.FirstItem.
        /// </summary>
        internal IModelGroupsNode FirstItem
        {
            get
            {
                if (Count > 0)
                    return elements[0];
                return null;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // An empty group renders as an empty string rather than "()".
            if (elements.Count == 0)
                return string.Empty;

            char c = '\0';

            switch (OrderType)
            {
                case DGroupOrderType.OnlyOne:
                    c = '|';
                    break;
                case DGroupOrderType.Sequence:
                    c = ',';
                    break;
                case DGroupOrderType.AnyOrder:
                    c = '&';
                    break;
                // Release builds skip Debug.Fail and write the group with the choice separator.
                default:
                    Debug.Fail("Unknown the OrderType of this DModelGroups object.");
                    c = '|';
                    break;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append('(');

            // Every item but the last is followed by a spaced separator, and the last is appended
            // after the loop, so there is no trailing separator. For example, a Sequence whose two
            // children render as a and b, with ZeroOrMore, gives "(a , b)*". Nested groups render
            // with their own parentheses and marker.
            for (int i = 0; i < elements.Count - 1; i++)
            {
                sb.Append(elements[i].ToString());
                sb.Append(' ');
                sb.Append(c);
                sb.Append(' ');
            }

            Debug.Assert(elements.Count > 0, "The model groups contains no elements.");
            sb.Append(elements.Last().ToString());
            sb.Append(')');

            switch (Occurrence)
            {
                case DElementOccurrence.OnlyOnce:
                    break;
                case DElementOccurrence.OneOrMore:
                    sb.Append('+');
                    break;
                case DElementOccurrence.ZeroOrMore:
                    sb.Append('*');
                    break;
                case DElementOccurrence.ZeroOrOne:
                    sb.Append('?');
                    break;
                // Release builds write no marker for an unknown value, the same as for OnlyOnce.
                default:
                    Debug.Fail("Unknown the Occurrence of the current DModelGroups object.");
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parses the <see cref='DGroupOrderType'/> class from a string representation.
        /// </summary>
        /// <param name="order">A character that represents the model groups ordering method.</param>
        /// <returns>Result of parsing the character that represents the model groups ordering method.</returns>
        /// <exception cref="DtdException">The order specifies unknown type.</exception>
        public static DGroupOrderType ParseGroupOrderType(char order)
        {
            // Inverse of the separator chosen in ToString; any other character throws
            // DtdException.
            switch (order)
            {
                case ',':
                    return DGroupOrderType.Sequence;
                case '|':
                    return DGroupOrderType.OnlyOne;
                case '&':
                    return DGroupOrderType.AnyOrder;
                default:
                    throw new DtdException(string.Format("Can not recognize specified elements order type '{0}'.", order));
            }
        }

        /// <summary>
        /// Returns a <see cref="IEnumerator{T}" /> that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}" /> that can be used to iterate through the collection.</returns>
        public IEnumerator<DElement> GetEnumerator()
        {
            return new Iterator(this);
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Depth-first walk over the tree below the root that returns only DElement leaves, never
        /// groups.
        /// </summary>
        internal class Iterator : IEnumerator<DElement>
        {
            DModelGroups root;
            IModelGroupsNode current;

            public Iterator(DModelGroups group)
            {
                Debug.Assert(group != null);
                root = group;
                // Starts on the root itself. Before the first MoveNext the generic Current is
                // therefore null, because the root is not a DElement, while the non-generic
                // Current returns the root group.
                current = root;
            }

            public DElement Current
            {
                get
                {
                    return current as DElement;
                }
            }

            public void Dispose()
            {
                // After Dispose, MoveNext returns false because current is null.
                root = null;
                current = null;
            }

            object IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }

            public bool MoveNext()
            {
                if (current == null)
                    return false;

                IModelGroupsNode next = current.FirstItem;

                // The root's own siblings are outside the walk.
                if (next == null && current != root)
                    next = current.NextItem();

                if (next == null)
                {
                    IModelGroupsNode parent = current.Parent;
                    // Climbs out of finished groups one level at a time, looking for the next
                    // sibling. The climb stops at the root, or at once on an empty root.
                    while (parent != root && parent != root.parent)
                    {
                        next = parent.NextItem();
                        if (next == null)
                            parent = parent.Parent;
                        else
                            break;
                    }

                    if (next == null)
                    {
                        current = null;
                        return false;
                    }
                }
                
                // Descends into nested groups until it reaches a leaf, so only DElement items are
                // ever returned. Insert refuses empty groups, so each nested group had a first
                // item when it was added.
                while(next.IsModelGroups())
                    next = next.FirstItem;

                current = next;
                return true;
            }

            public void Reset()
            {
                current = root;
            }
        }
    }
}
