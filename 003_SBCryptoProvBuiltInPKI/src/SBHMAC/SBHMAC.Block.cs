namespace SBHMAC
{
	public partial class __Global
	{
		/// <summary>
		/// Runs the SHA-1 compression of one 64-byte block over the context's chaining words.
		/// </summary>
		internal static void BlockMACSHA1(byte[] Block, ref TMACSHA1Context Context)
		{
			SBSHA.__Global.BlockSHA1(Block, 0, ref Context.A, ref Context.B, ref Context.C, ref Context.D, ref Context.E);
		}
	}
}
