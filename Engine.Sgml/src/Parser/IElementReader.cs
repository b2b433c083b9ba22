namespace Engine.Sgml.Parser
{
	/// <summary>
	/// Provides an interface for sub-readers of the SGML formatted document input.
	/// </summary>
	internal interface IElementReader
	{
		/// <summary>
		/// Returns the node that was read; CDataSectionReader's nodes come from
		/// parent.Nodes.Push().
		/// </summary>
		SElement Read(SgmlStreamReader reader, SElement parent, Context context);
	}
}
