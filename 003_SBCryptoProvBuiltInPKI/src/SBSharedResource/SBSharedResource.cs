/*
 * Guards a resource with a monitor lock on this object that can be switched off. Both wait calls
 * take the same exclusive lock, so readers also exclude one another, and each wait must be matched
 * by Done on the same thread.
 */
namespace SBSharedResource {
#pragma warning disable 1574, 1584, 1591, 1573

using System.Threading;
using SBUtils;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class __Global {
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class Unit : __Global {
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TElSharedResource : SBUtils.TSBDisposableBase {
	
	/// <summary>
	/// Read on every call, so it must keep its value between a wait and its Done, or enter and exit
	/// go unmatched.
	/// </summary>
	private bool FEnabled;
	
	public override void Destroy() {
		base.Destroy();
	}
	
	public TElSharedResource() {
		FEnabled = true;
	}

	
	public void WaitToRead() {
		TElSharedResource _this = this;
		if (!_this.Enabled) {
			return;
		}
		Monitor.Enter(this);
	}

	
	public void WaitToWrite() {
		TElSharedResource _this = this;
		if (!_this.Enabled) {
			return;
		}
		Monitor.Enter(this);
	}

	
	public void Done() {
		TElSharedResource _this = this;
		if (!_this.Enabled) {
			return;
		}
		Monitor.Exit(this);
	}
	
	public bool Enabled
	{
		get
		{
			return FEnabled;
		}
		set
		{
			FEnabled = value;
		}
	}
}
#pragma warning restore 1574, 1584, 1591, 1573
}
