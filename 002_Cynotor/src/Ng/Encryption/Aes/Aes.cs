namespace Cynotor.Ng.Encryption.Aes
{
	/// <summary>
	/// AES encryption; AesImplementation is its implementation.
	/// </summary>
	public interface Aes
	{
	}
}
