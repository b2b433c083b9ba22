using Engine.Sgml.Validation;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Leaves the elements of a block side by side, as they were written: an element closed by its
    /// own end tag takes nothing that follows it, and one whose end tag was omitted already holds
    /// what the parser could put in it. The context registers it as "InBlocksAllocator";
    /// <see cref="BlockAllocator"/> does not call it.
    /// </summary>
    sealed class InBlocksBlockAllocator : IBlockAllocator
    {
        public void Allocate(BlockItem item, AllocationContext context)
        {
            Guard.ArgumentNotNull(item, "item");
            Guard.ArgumentNotNull(context, "context");
        }
    }
}
