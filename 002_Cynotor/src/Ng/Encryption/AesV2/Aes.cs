namespace Cynotor.Ng.Encryption.AesV2
{
	/// <summary>
	/// AES encryption, second version; AesImplementation is its implementation.
	/// </summary>
	public interface Aes
	{
	}
}
