/*
 * For each block item, hands it to the allocator the context returns under "BlockAllocator". Items
 * are processed in list order, and all of them use the same allocator instance.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Engine.Sgml.Validation;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Finds a place for the inconsistent blocks of every block item.
    /// </summary>
    sealed class BlocksAllocationStrategy : IAllocationStrategy
    {
        public void Allocate(IList<BlockItem> blocks, AllocationContext context)
        {
            Guard.ArgumentNotNull(blocks, "blocks");
            Guard.ArgumentNotNull(context, "context");

            // Looked up once before the loop rather than once per item.
            IBlockAllocator allocator = context.GetBlockAllocator("BlockAllocator");

            for (int i = 0; i < blocks.Count; i++)
            {
                // Every item must already carry its inconsistent blocks; this is checked only in
                // debug builds.
                Debug.Assert(blocks[i].InconsistentBlocks != null);

                allocator.Allocate(blocks[i], context);
            }
        }
    }
}
