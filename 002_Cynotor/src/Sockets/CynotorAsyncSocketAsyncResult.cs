using System;
using System.Runtime.CompilerServices;
using System.Net.Sockets;


using Cynotor.Sockets.Parsers;

namespace Cynotor.Sockets
{
	/// <summary>Interface AsyncResult</summary>
	internal partial class CynotorAsyncSocketAsyncResult : IAsyncResult
	{
	}
}
