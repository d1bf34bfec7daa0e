namespace SBZCommonUnit
{
	public struct static_tree_desc_s
	{
	}

	public struct tree_desc_s
	{
	}

	public struct ptr_table_s
	{
	}

	/// <summary>Allocation and release of the stream's memory, in the forms of zlibAllocMem and zlibFreeMem.</summary>
	public delegate byte[] TAlloc(byte[] AppData, int Items, int Size);

	public delegate void TFree(byte[] AppData, byte[] Block);
}
