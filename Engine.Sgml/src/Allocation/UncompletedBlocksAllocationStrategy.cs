using System.Collections.Generic;
using System.Linq;
using Engine.Sgml.Assembling;
using Engine.Sgml.Matching;
using Engine.Sgml.Validation;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Builds the required content of the ancestors that are still left without it.
    /// </summary>
    sealed class UncompletedBlocksAllocationStrategy : IAllocationStrategy
    {
        ModelMatcher modelMatcher = new ModelMatcher();

        ElementAssembler assembler = new ElementAssembler();

        public void Allocate(IList<BlockItem> blocks, AllocationContext context)
        {
            Guard.ArgumentNotNull(blocks, "blocks");
            Guard.ArgumentNotNull(context, "context");

            for (int i = 0; i < blocks.Count; i++)
            {
                BlockItem item = blocks[i];
                if (!item.AncestorUncompleted)
                    continue;

                item.AncestorUncompleted = false;
                SElement ancestor = item.Ancestor;

                // The allocation of blocks may have given the ancestor its content meanwhile.
                if (HasContent(modelMatcher.Match(ancestor)) || !assembler.BuildRequired(ancestor))
                    continue;

                int count = ancestor.Nodes.Count;
                assembler.Build(ancestor.Declaration.ContentModel.Groups, ancestor);

                if (context.TraceSource != null)
                {
                    for (int j = count; j < ancestor.Nodes.Count; j++)
                        context.TraceSource.TraceConstructedElement(ancestor.Nodes[j], ancestor, j);
                }
            }
        }

        /// <summary>
        /// Content is any capture that is not a failure or an inclusion.
        /// </summary>
        internal static bool HasContent(IList<Capture> captures)
        {
            return captures.Any(c => c.Entity.IsIllegalElement ||
                (c.Entity.IsModelMatch && c.Entity.Match.Captures.Any(m => m.Success && !m.Entity.IsInclusion)));
        }
    }
}
