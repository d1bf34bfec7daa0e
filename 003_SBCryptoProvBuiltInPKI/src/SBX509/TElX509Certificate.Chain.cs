namespace SBX509
{
	public partial class TElX509Certificate
	{
		// Set by the chain that holds this copy of the certificate (TElX509CertificateChain.DoAdd).
		protected internal TElX509CertificateChain FChain;

		/// <summary>
		/// The chain this certificate belongs to, or null.
		/// </summary>
		public TElX509CertificateChain Chain
		{
			get
			{
				return FChain;
			}
		}
	}
}
