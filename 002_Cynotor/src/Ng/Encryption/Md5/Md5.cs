/*
 * Declares MD5 hashing of a string, a byte array, or a byte range.
 */
namespace Cynotor.Ng.Encryption.Md5
{
	public interface Md5
	{
		Result Get(string strToCalculateHashFrom);
		Result Get(byte[] bufferToCalculateHashFrom);
		Result Get(byte[] bufferToCalculateHashFrom, int Offset, int Length);
	}
}
