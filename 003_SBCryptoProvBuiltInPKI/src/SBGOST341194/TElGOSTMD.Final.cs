using System;

namespace SBGOST341194
{
	public partial class __Global
	{
		/// <summary>
		/// The little-endian 16-bit value at Start_Idx (the counterpart of Save_Short).
		/// </summary>
		internal static ushort Get_Short(byte[] Arr, int Start_Idx)
		{
			return (ushort)(Arr[Start_Idx] | (Arr[Start_Idx + 1] << 8));
		}
	}

	public partial class TElGOSTMD
	{
		/// <summary>
		/// Ends the hash (GOST R 34.11-94): a kept-back partial block is zero-padded and hashed
		/// into the sum, then the message length in bits and the sum are compressed into H, which
		/// is the digest. The state is reset afterwards.
		/// </summary>
		public void Final(out byte[] Digest)
		{
			if (fTailLen > 0)
			{
				byte[] Last = new byte[__Global.c_GOST_DigestSize];
				Array.Copy(fTail, 0, Last, 0, fTailLen);
				Process_Block(Last, 0);
				__Global.Sum_Blocks(ref fSum, Last, 0);
				fTotalLen += fTailLen;
				fTailLen = 0;
			}
			byte[] Length = new byte[__Global.c_GOST_DigestSize];
			ulong Bits = (ulong)fTotalLen << 3;
			for (int I = 0; I < 8; I++)
				Length[I] = (byte)(Bits >> (8 * I));
			Process_Block(Length, 0);
			Process_Block(fSum, 0);
			Digest = SBUtils.__Global.CloneArray(fH);
			Reset();
		}
	}
}
