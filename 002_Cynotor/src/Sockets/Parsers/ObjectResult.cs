using System;
using System.Linq;

namespace Cynotor.Sockets.Parsers
{
	/// <summary>Event args for a result from the ObjectParser</summary>
	public class ObjectResult : EventArgs
	{
	}

}
