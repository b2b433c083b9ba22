using System;
using System.Diagnostics;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Represents an element named in a content model.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public sealed class DElement : IModelGroupsNode
    {
        private DModelGroups parent;
        private Int32 orderIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="DElement"/> class that occurs only once.
        /// </summary>
        /// <param name="name">The name of the element.</param>
        public DElement(DName name)
            : this(name, DElementOccurrence.OnlyOnce)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DElement"/> class.
        /// </summary>
        /// <param name="name">The name of the element.</param>
        /// <param name="occurrence">The occurrence of the element.</param>
        public DElement(DName name, DElementOccurrence occurrence)
        {
            Guard.ArgumentNotNull(name, "name");

            this.Name = name;
            this.Occurrence = occurrence;
        }

        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        public DName Name { get; private set; }

        /// <summary>
        /// Gets the occurrence of the element.
        /// </summary>
        public DElementOccurrence Occurrence { get; private set; }

        /// <summary>
        /// Gets the model group that contains the element.
        /// </summary>
        public DModelGroups Parent
        {
            get { return this.parent; }
        }

        /// <summary>
        /// Gets the declaration of the element; null when the element is not declared.
        /// </summary>
        public DElementDeclaration Declaration { get; internal set; }

        IModelGroupsNode IModelGroupsNode.FirstItem
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the position of the element in its model group.
        /// </summary>
        public Int32 OrderIndex
        {
            get { return this.orderIndex; }
        }

        internal void SetOrderIndex(Int32 index)
        {
            this.orderIndex = index;
        }

        internal void SetParent(DModelGroups group)
        {
            this.parent = group;
        }

        /// <summary>
        /// Removes the element from its model group.
        /// </summary>
        internal void Remove()
        {
            if(this.parent != null)
            {
                this.parent.Remove(this);
                this.parent = null;
            }
        }

        /// <summary>
        /// Parses the occurrence indicator of an element or a model group.
        /// </summary>
        /// <param name="ch">A character '?', '+' or '*'.</param>
        /// <returns>The occurrence the character stands for.</returns>
        /// <exception cref="DtdException">The character is not an occurrence indicator.</exception>
        public static DElementOccurrence ParseOccurrence(Char ch)
        {
            switch(ch)
            {
                case '?':
                    return DElementOccurrence.ZeroOrOne;
                case '+':
                    return DElementOccurrence.OneOrMore;
                case '*':
                    return DElementOccurrence.ZeroOrMore;
                default:
                    throw new DtdException(String.Format("Can not recognize the occurrence indicator '{0}'.", ch));
            }
        }

        /// <summary>
        /// Returns the name of the element followed by its occurrence indicator.
        /// </summary>
        public override String ToString()
        {
            switch(this.Occurrence)
            {
                case DElementOccurrence.ZeroOrOne:
                    return this.Name + "?";
                case DElementOccurrence.OneOrMore:
                    return this.Name + "+";
                case DElementOccurrence.ZeroOrMore:
                    return this.Name + "*";
                default:
                    return this.Name.ToString();
            }
        }
    }
}
