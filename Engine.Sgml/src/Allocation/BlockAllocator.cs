using System.Diagnostics;
using Engine.Sgml.Merging;
using Engine.Sgml.Validation;
using Engine.Sgml.Validation.Rules;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Allocates the blocks of an item: the surround allocator wraps blocks in a wrapper the ancestor
    /// lacks, and the blocks left are moved to the nearest place whose content model takes them. A
    /// block that is left after that is reported and dropped from the item, staying where it is.
    /// </summary>
    sealed class BlockAllocator : IBlockAllocator
    {
        TreeNodeNavigator navigator;

        public BlockAllocator(ValidationRuleCollection rules)
        {
            Guard.ArgumentNotNull(rules, "rules");

            navigator = new TreeNodeNavigator(rules);
        }

        /// <summary>
        /// An allocated block is left empty in the item, so the caller can match its former
        /// ancestor again.
        /// </summary>
        public void Allocate(BlockItem item, AllocationContext context)
        {
            Guard.ArgumentNotNull(item, "item");
            Guard.ArgumentNotNull(context, "context");

            context.GetBlockAllocator("SurroundBlockAllocator").Allocate(item, context);

            var blocks = item.InconsistentBlocks;
            for (int i = 0; i < blocks.Count; i++)
            {
                InconsistentBlock block = blocks[i];
                if (block.Count == 0)
                    continue;

                navigator.Reset(block);
                if (navigator.MoveToNext())
                {
                    var elements = new SElement[block.Count];
                    for (int j = 0; j < elements.Length; j++)
                        elements[j] = block[j];

                    block.Relocate();

                    if (context.TraceSource != null)
                        for (int j = 0; j < elements.Length; j++)
                            context.TraceSource.TraceSuccessAllocation(elements[j]);
                }
            }

            for (int i = 0; i < blocks.Count; i++)
            {
                InconsistentBlock block = blocks[i];
                if (block.Count == 0)
                    continue;

                if (context.TraceSource != null)
                    context.TraceSource.TraceInconsistentBlock(block);

                blocks.RemoveAt(i--);
            }
        }
    }
}
