using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Engine.Sgml.Allocation
{
	/// <summary>
	/// Provides information about an element and its relation to the target element.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	[DebuggerDisplay("{Element}, {Location}")]
	internal struct TreeNodeItem
	{
		/// <summary>
		/// Element is a reference; copying this struct copies the reference, not the element.
		/// </summary>
		public SElement Element;
		/// <summary>
		/// Location records which traversal direction produced Element.
		/// </summary>
		public TreeNodeLocation Location;
	}
}
