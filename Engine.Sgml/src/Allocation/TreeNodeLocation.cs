namespace Engine.Sgml.Allocation
{
	/// <summary>
	/// Indicates where a node was retrieved from by a TreeNodeIterator.
	/// </summary>
	internal enum TreeNodeLocation
	{
		/// <summary>
		/// None is the default, so a zero-initialized TreeNodeItem has no location.
		/// </summary>
		None = 0,
		Ancestor,	// From moving from parent to parent.
		Previous,	// From moving up from Descendent to Descendent.
		Next		// From moving down from ancestor to ancestor.
	}
}
