using Engine.Sgml.Merging;
using Engine.Sgml.Validation;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Nests the elements of a block in an earlier element of the same block whose content model
    /// takes them, e.g. a cell that follows a row it belongs to.
    /// </summary>
    sealed class InBlocksBlockAllocator : IBlockAllocator
    {
        public void Allocate(BlockItem item, AllocationContext context)
        {
            Guard.ArgumentNotNull(item, "item");
            Guard.ArgumentNotNull(context, "context");

            for (int i = 0; i < item.InconsistentBlocks.Count; i++)
            {
                InconsistentBlock block = item.InconsistentBlocks[i];

                for (int j = 1; j < block.Count; j++)
                {
                    SElement element = block[j];
                    SElement container = block[j - 1];

                    if (container.HasDeclaration &&
                        container.Declaration.ContentModel.Exists(element.DName) &&
                        context.Rules[container].CanContain(element, container))
                    {
                        container.Add(element);
                        block.RemoveAt(j--);

                        if (context.TraceSource != null)
                            context.TraceSource.TraceSuccessAllocation(element);
                    }
                }
            }
        }
    }
}
