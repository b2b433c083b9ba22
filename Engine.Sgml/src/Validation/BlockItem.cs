using System.Collections.Generic;
using Engine.Sgml.Merging;

namespace Engine.Sgml.Validation
{
    /// <summary>
    /// The inconsistent blocks found among the children of one element.
    /// </summary>
    internal sealed class BlockItem
    {
        /// <summary>
        /// Gets or sets the element whose children the blocks are.
        /// </summary>
        public SElement Ancestor { get; set; }

        /// <summary>
        /// Gets or sets the blocks of elements that do not fit the ancestor's content model.
        /// </summary>
        public IList<InconsistentBlock> InconsistentBlocks { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ancestor lacks content its model requires.
        /// </summary>
        public bool AncestorUncompleted { get; set; }
    }
}
