using Engine.Sgml.Validation;

namespace Engine.Sgml.Allocation
{
	/// <summary>
	/// Allocating one item may split it, so callers should not assume an item stays whole
	/// afterwards.
	/// </summary>
	internal interface IBlockAllocator
	{
		/// <summary>
		/// Allocates the contents of the specified validation block to possible valid locations in
		/// the result tree.
		/// </summary>
		/// <remarks>
		/// If the validation block has already been allocated to a different marked up block,
		/// the validation block is split.  The unallocated parts are allocated to the same marked
		/// up block (split) as the original validation block.
		/// </remarks>
		void Allocate(BlockItem item, AllocationContext context);
	}
}
