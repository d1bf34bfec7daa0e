namespace SBPKCS7
{
	/// <summary>
	/// An issuer made by hand from the fields of another one (a copy of a signer's or recipient's
	/// issuer that stays valid after its message is freed) rather than read from a message.
	/// </summary>
	public class TElPKCS7FakedIssuer : TElPKCS7Issuer
	{
		public TElPKCS7FakedIssuer() : base()
		{
		}
	}
}
