using System;

namespace SBGOST341194
{
	public partial class __Global
	{
		/// <summary>Reads a 16-bit word, low byte at Start_Idx (the reverse of Save_Short).</summary>
		internal static UInt16 Get_Short(byte[] Arr, int Start_Idx)
		{
			return (UInt16)(Arr[Start_Idx] | (Arr[Start_Idx + 1] << 8));
		}
	}

	public partial class TElGOSTMD
	{
		/// <summary>
		/// Completes the GOST R 34.11-94 hash: the zero-padded tail is hashed and summed, then the
		/// message length in bits and the block sum are hashed; Digest is the final chaining value.
		/// </summary>
		public void Final(out byte[] Digest)
		{
			if (fTailLen > 0)
			{
				byte[] block = new byte[32];
				Array.Copy(fTail, 0, block, 0, fTailLen);
				Process_Block(block, 0);
				__Global.Sum_Blocks(ref fSum, block, 0);
				fTotalLen = fTotalLen + fTailLen;
				fTailLen = 0;
			}
			byte[] len = new byte[32];
			ulong bits = (ulong)fTotalLen * 8;
			for (int i = 0; i < 8; i++)
				len[i] = (byte)(bits >> (8 * i));
			Process_Block(len, 0);
			Process_Block(fSum, 0);
			Digest = SBUtils.__Global.CloneArray(fH);
		}
	}
}
