using System.Runtime.InteropServices;

namespace SBCryptoProv
{
	/// <summary>A key refused a value: an invalid secret key or property value.</summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElCryptoKeyError : EElCryptoProviderError
	{
		public EElCryptoKeyError(string Message) : base(Message)
		{
		}
	}

	/// <summary>A signature did not verify where the operation cannot report it as a result.</summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElCryptoProviderInvalidSignatureError : EElCryptoProviderError
	{
		public EElCryptoProviderInvalidSignatureError(string Message) : base(Message)
		{
		}
	}
}
