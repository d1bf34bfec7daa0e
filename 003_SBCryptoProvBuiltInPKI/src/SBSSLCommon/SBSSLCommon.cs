namespace SBSSLCommon
{
	/// <summary>
	/// Plaintext received from the peer.
	/// </summary>
	public delegate void TSBDataEvent(object Sender, byte[] Buffer);

	/// <summary>
	/// Ciphertext the engine asks the owner to send to the peer.
	/// </summary>
	public delegate void TSBSendEvent(object Sender, byte[] Buffer);

	/// <summary>
	/// The engine asks the owner for up to MaxSize bytes of ciphertext from the peer, copied to
	/// the start of Buffer; Written tells how many were copied, 0 when none is left.
	/// </summary>
	public delegate void TSBReceiveEvent(object Sender, ref byte[] Buffer, int MaxSize, out int Written);

	/// <summary>
	/// The peer's certificate. Validate comes in set to the system's verdict on its chain and
	/// goes out as the owner's: false ends the handshake.
	/// </summary>
	public delegate void TSBCertificateValidateEvent(object Sender, SBX509.TElX509Certificate X509Certificate, ref bool Validate);
}
