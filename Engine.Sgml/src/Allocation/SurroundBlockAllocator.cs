using Engine.Dtd.Schema;
using Engine.Sgml.Merging;
using Engine.Sgml.Validation;
using Engine.Sgml.Validation.Rules;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// Surrounds a block with a wrapper its ancestor takes and that takes the block: the rule of
    /// the ancestor decides first, otherwise the wrapper is the item of the ancestor's model that
    /// can contain an element of the block, if that item is required and not one alternative of a
    /// choice. An ancestor that already has such a child gets no second one; the block is to be
    /// moved into it. The elements of the block the wrapper does not take are split off.
    /// </summary>
    sealed class SurroundBlockAllocator : IBlockAllocator
    {
        public void Allocate(BlockItem item, AllocationContext context)
        {
            Guard.ArgumentNotNull(item, "item");
            Guard.ArgumentNotNull(context, "context");

            for (int i = 0; i < item.InconsistentBlocks.Count; i++)
            {
                InconsistentBlock block = item.InconsistentBlocks[i];
                if (block.Count == 0)
                    continue;

                SElement ancestor = block.Ancestor;
                IValidationRule rule = context.Rules[ancestor];

                if (rule.CanSurround(block, ancestor))
                {
                    if (rule.Surround(block, ancestor))
                        block.Clear();
                    continue;
                }

                IModelGroupsNode group = null;
                for (int j = 0; j < block.Count && group == null; j++)
                    group = AllocationHelper.FindAncestor(block[j], ancestor);

                if (group == null ||
                    !group.MustPresent() ||
                    group.Parent.OrderType == DGroupOrderType.OnlyOne ||
                    ancestor.Nodes[group.Name] != null)
                    continue;

                // The wrapper takes only the elements its model accepts; each run of the others is
                // left in a block of its own, to be surrounded or moved next. An undeclared element
                // goes along with the element before it.
                InconsistentBlock rest = null;
                for (int j = 0, k = i; j < block.Count; j++)
                {
                    if (block[j].DefinedInScheme ? !group.Declaration.ContentModel.Exists(block[j].DName) : rest != null && rest.CanAddElement(block[j]))
                    {
                        if (rest == null || !rest.CanAddElement(block[j]))
                        {
                            rest = new InconsistentBlock(ancestor);
                            item.InconsistentBlocks.Insert(++k, rest);
                        }
                        rest.Add(block[j]);
                        block.RemoveAt(j--);
                    }
                }

                SElement wrapper = AllocationHelper.CreateWrapper(ancestor, group.Declaration);
                AllocationHelper.Surround(block, wrapper);

                if (context.TraceSource != null)
                {
                    context.TraceSource.TraceConstructedElement(wrapper, ancestor, wrapper.OrderIndex);
                    for (int j = 0; j < block.Count; j++)
                        context.TraceSource.TraceSurroundElement(block[j]);
                }

                block.Clear();
            }
        }
    }
}
