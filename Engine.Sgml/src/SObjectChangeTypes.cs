namespace Engine.Sgml
{
	/// <summary>
	/// The values are set explicitly, so the numbers stay fixed if members are reordered.
	/// </summary>
	public enum SObjectChangeTypes
	{
		/// <summary>
		/// A item is added to the collection.
		/// </summary>
		Add = 0,

		/// <summary>
		/// An item is removed from the collection.
		/// </summary>
		Remove = 1,

		/// <summary>
		/// An item is moved within the collection.
		/// </summary>
		Move = 2
	}
}
