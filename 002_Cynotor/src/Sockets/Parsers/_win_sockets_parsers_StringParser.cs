using System;

namespace Cynotor.Sockets.Parsers
{
	/// <summary>EventArgs derived class for the StringResult event.</summary>
	public class StringResult : EventArgs
	{
	}

	/// <summary>Stream parser for string objects being read off of a socket connection.  This particular parser parses a stream of data until a specified delimiter is read.  Once found, the method Parse will fire the StringResult event to communicate the ASCII string that was read.</summary>
	public class StringParser
	{
	}
}
