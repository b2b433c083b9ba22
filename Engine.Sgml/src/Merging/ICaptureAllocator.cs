using Engine.Sgml.Matching;

namespace Engine.Sgml.Merging
{
	/// <summary>
	/// Inserting and adding may move the capture; its new position comes back through the ref
	/// parameters.
	/// </summary>
	internal interface ICaptureAllocator
	{
		/// <summary>
		/// Inserts the specified capture node at the specified index.
		/// Returns the new index of the node after an operation has been performed that
		/// may move the node.
		/// </summary>
		void Insert(Match match, ref Capture capture, ref int index);

		/// <summary>
		/// Unlike Insert, the index is passed by value, so callers get no updated position back.
		/// </summary>
		void Replace(Match match, ref Capture capture, int index);

		/// <summary>
		/// Adds the specified capture node.  The capture node may be moved during the operation.
		/// </summary>
		bool Add(Match match, ref Capture capture);
	}
}
