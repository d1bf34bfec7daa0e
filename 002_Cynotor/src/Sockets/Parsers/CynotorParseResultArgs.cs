using System;

namespace Cynotor.Sockets.Parsers
{

	/// <summary>EventArgs derived class for the ParseResult event from the CynotorToProtocol.</summary>
	internal class CynotorParseResultArgs : EventArgs
	{
	}
}
