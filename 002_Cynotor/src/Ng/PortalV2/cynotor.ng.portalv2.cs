/*
 * Holds one Portal instance reachable within the assembly; Init always returns true and Exit does
 * nothing.
 */
using Cynotor.Ng.PortalV2.Private;

namespace Cynotor.Ng.PortalV2
{
    public class Portal
    {
        private static readonly Portal _instance = new Portal();
        internal static Portal Instance { get { return _instance; } }
    	public bool Init()
    	{
    		return true;
    	}

    	public void Exit()
    	{
    	}
    }
}
