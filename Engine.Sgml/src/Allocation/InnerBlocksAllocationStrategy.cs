using Engine.Sgml.Matching;
using Engine.Sgml.Merging;
using Engine.Sgml.Validation;
using Engine.Sgml.Validation.Rules;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Deletes an existing segment that is going to be merged with an inconsistent segments.
    /// </summary>
    sealed class InnerBlocksAllocationStrategy : IAllocationStrategy
    {
        /// <summary>
        /// The first pass modeling to get the correct segments data.
        /// </summary>
        ModelMatcher modelMatcher = new ModelMatcher();

        /// <summary>
        /// The first pass merge to get the correct segments data.
        /// </summary>
        MatchMerger matchMerger = new MatchMerger();

        /// <summary>
        /// Merges the blocks and allocates the new position of the inconsistent items in the document.
        /// </summary>
        /// <param name="blocks">The blocks</param>
        /// <param name="context">The allocation context.</param>
        public void Allocate(IList<BlockItem> blocks, AllocationContext context)
        {
            Guard.ArgumentNotNull(blocks, nameof(blocks));
            Guard.ArgumentNotNull(context, nameof(context));

            Debug.Assert(blocks.Count > 0);

            IBlockAllocator allocator = context.GetBlockAllocator("BlockAllocator");

            for (int i = 0; i < blocks.Count; i++)
            {
                // Each block item must carry at least one inconsistent block; the loop assumes it
                // on entry.
                Debug.Assert(blocks[i].InconsistentBlocks.Count > 0);

                // Get ancestor of all inconsistent block.
                SElement parent = blocks[i].Ancestor;

                // Inconsistent items related to blocks.
                var inconsistentItems = blocks[i].InconsistentBlocks;

                // Realocation inner of blocks to the new block positions.
                AllocateInnerOfBlocks(parent, inconsistentItems);
                
                // Allocation and re-matching alternate until matching finds nothing inconsistent.
                // Termination depends on each allocation leaving fewer inconsistencies, otherwise
                // this loops without end.
                while (inconsistentItems.Count > 0)
                {
                    // Apply block allocation.
                    allocator.Allocate(new BlockItem { Ancestor = parent, InconsistentBlocks = inconsistentItems }, context);

                    // If all element inside inconsistent blocks list was allocated
                    // we check if we still have inconsistent segments.
                    if (inconsistentItems.Count == 0)
                        break;

                    // If we still have inconsistent segments related with our block we need
                    // to re-allocate it again.
                    AllocateInnerOfBlocks(parent, inconsistentItems);
                }
            }
        }

        /// <summary>
        /// Allocates all inner elements of the block in the document.
        /// </summary>
        /// <param name="ancestor">The ancestor that wraps the inner blocks.</param>
        /// <param name="blocks">The inner-blocks.</param>
        void AllocateInnerOfBlocks(SElement ancestor, IList<InconsistentBlock> blocks)
        {
            // Remove all elements before segmentation, because we need to remove too
            // inconsistent child elements that we are going to merge in the next
            // step. And we need to do this by each segment because the next segment
            // that we are going to segmentate depend of the segments be removed.
            for (int i = 0; i < blocks.Count; i++)
            {
                // Each block is relocated and its nodes removed before the next one, because later
                // segments depend on what earlier removals left behind.
                var block = blocks[i];

                block.Relocate();

                // The document should be not changed during the segmentation
                // we need to remove all elements that was merged to be sure
                // that the document preserve the origin structure that it 
                // have in the the Segments list.
                for (int j = 0; j < block.Count; j++)
                {
                    var node = block[j];

                    // Remove element from parent.
                    node.Remove();
                }

                // Remove items in the list.
                block.Clear();
            }

            // Remove all segments that we don't need anymore.
            blocks.Clear();

            // Run the first modeling pass for the blocks
            IList<Capture> captures = modelMatcher.Match(ancestor);

            // Run the segmentation of the blocks
            IList<InconsistentBlock> newBlocks = matchMerger.Merge(captures);

            // Copies one by one because the target is the caller's IList, not a new list.
            for (int i = 0; i < newBlocks.Count; i++)
                blocks.Add(newBlocks[i]);
        }
    }
}
