using System;

namespace Cynotor.Sockets
{
	/// <summary>Provides a thread-safe connection list for the CynotorAsync socket class.</summary>
	internal sealed partial class CynotorConnectionList : IDisposable
	{
		/// <summary>Deinitializes an instance of the CynotorConnectionList class.</summary>
		~CynotorConnectionList()
		{

		}
	}
}
