/*
 * Holds one Portal instance reachable within the assembly; Init always returns true and Exit does
 * nothing.
 */
namespace Cynotor.Ng.Portal
{
    public sealed class Portal
    {
        private static readonly Portal instance = new Portal();
        internal static Portal Instance { get { return instance; } }
    	public bool Init()
    	{
    		return true;
    	}

    	public void Exit()
    	{
    	}

    }
}
