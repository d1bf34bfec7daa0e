using System.Text;

namespace Cynotor.Ng.Encryption.Md5.Private
{
	/// <summary>
	/// MD5 (RFC 1321) of a string (its UTF-8 bytes), a buffer or a slice of one; the digest work is
	/// done by System.Security.Cryptography.MD5.
	/// </summary>
	internal sealed class Md5Implementation : Md5
	{
		internal static readonly Md5Implementation Instance = new Md5Implementation();

		private Md5Implementation()
		{
		}

		public Result Get(string strToCalculateHashFrom)
		{
			return Get(Encoding.UTF8.GetBytes(strToCalculateHashFrom));
		}

		public Result Get(byte[] bufferToCalculateHashFrom)
		{
			return new Result(System.Security.Cryptography.MD5.HashData(bufferToCalculateHashFrom));
		}

		public Result Get(byte[] bufferToCalculateHashFrom, int Offset, int Length)
		{
			return new Result(System.Security.Cryptography.MD5.HashData(new System.ReadOnlySpan<byte>(bufferToCalculateHashFrom, Offset, Length)));
		}
	}
}
