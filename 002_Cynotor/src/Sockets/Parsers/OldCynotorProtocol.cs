namespace Cynotor.Sockets.Parsers
{
	/// <summary>Implementation of the Cynotor Protocol as a Stream Parser.</summary>
	internal sealed class OldCynotorProtocol
	{
	}
}
