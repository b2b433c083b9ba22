using System.Collections.Generic;
using Engine.Sgml.Validation;

namespace Engine.Sgml.Allocation
{
	/// <summary>
	/// Works on a whole list of blocks, whereas IBlockAllocator handles one BlockItem at a time.
	/// </summary>
	internal interface IAllocationStrategy
	{
		/// <summary>
		/// Allocates the contents of the specified blocks to possible valid locations in
		/// the result tree.
		/// </summary>
		void Allocate(IList<BlockItem> blocks, AllocationContext context);
	}
}
