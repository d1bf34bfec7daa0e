/*
 * Delivers periodic callbacks on a background task. TTimerThread runs a loop that waits on an
 * AutoResetEvent for Interval milliseconds and raises OnTimer when the wait times out. Disabling
 * signals the event so a pending wait ends without a tick, and setting TerminateNow ends the loop.
 * TElTimer creates that thread on first enable, forwards its ticks as its own OnTimer, and guards
 * the thread reference with a shared read/write lock. With RecreateThreads set, disabling discards
 * the thread and the next enable starts a new one.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using SBSharedResource;
using SBUtils;
using SBConstants;
using SBTypes;
using SBThreading;
namespace SBTimer
{

	public class TTimerThread : TSBDisposableBase
	{
		internal Task FThread;

		internal AutoResetEvent FEvent;
		internal TNotifyEvent FOnTimer;
		internal TNotifyEvent FOnFinish;
		internal int FInterval;
		internal bool FTerminate;
		internal bool FEnabled;

		protected void DoTimer()
		{
			if (FOnTimer != null)
				FOnTimer(this);
		}

		protected void SetInterval(int Interval)
		{
			FInterval = Interval;
		}

		/// <summary>
		/// Disabling an enabled timer sets the event, so a wait in Execute returns signaled instead
		/// of timing out. Enabling resets it, so a leftover signal cannot cut the next wait short.
		/// </summary>
		protected void SetEnabled(bool Value)
		{
			if (Value == false)
			{
				if (FEnabled)
					FEvent.Set();
			}
			if (Value == true)
				FEvent.Reset();
			FEnabled = Value;		
		}

		protected bool GetEnabled()
		{
			bool result = FEnabled;
			return result;
		}

		public TTimerThread()
		{
			FEvent = new AutoResetEvent(true);
			FInterval = 1000;
			FTerminate = false;
			FEnabled = true;
		}

		public override void Destroy()
		{
			FEnabled = false;
			base.Destroy();
			object o = FEvent;
			SBUtils.__Global.FreeAndNil(ref o);
			FEvent = (AutoResetEvent)o;
		}

		/// <summary>
		/// Runs on the task until TerminateNow is set. Termination is noticed only between waits,
		/// so it can take up to one Interval, or 500 ms while disabled. OnFinish is raised after
		/// the loop ends.
		/// </summary>
		public void Execute()
		{
			while (!TerminateNow)
			{
				if (FEnabled)
				{
					if (!TerminateNow)
					{
						if (!FEvent.WaitOne(FInterval))
						{
							// FEnabled is checked again because it may have been cleared during
							// the wait.
							if (FEnabled)
								DoTimer();
						}
					}
					else
						break;
				}
				else
				{
					// While disabled, the loop polls every 500 ms instead of waiting on the event.
					SBThreading.__Global.Sleep(500);
				} 
			}
			if (FOnFinish != null)
				FOnFinish(this);
		}

		public event TNotifyEvent OnTimer
		{
			add
			{
				FOnTimer = Delegate.Combine(FOnTimer, value) as TNotifyEvent;
			}
			remove
			{
				FOnTimer = Delegate.Remove(FOnTimer, value) as TNotifyEvent;
			}
		}

		public event TNotifyEvent OnFinish
		{
			add
			{
				FOnFinish = Delegate.Combine(FOnFinish, value) as TNotifyEvent;
			}
			remove
			{
				FOnFinish = Delegate.Remove(FOnFinish, value) as TNotifyEvent;
			}
		}

		public int Interval
		{
			get
			{
				return FInterval;
			}
			set
			{
				SetInterval(value);
			}
		}

		public bool TerminateNow
		{
			get
			{
				return FTerminate;
			}
			set
			{
				FTerminate = value;
			}
		}

		public Task Thread
		{
			get
			{
				return FThread;
			}
			set
			{
				FThread = value;
			}
		}

		public bool Enabled
		{
			get
			{
				bool result = GetEnabled();
				return result;
			}
			set
			{
				SetEnabled(value);
			}
		}
	}

	public class TElTimer : TSBControlBase
	{
		protected internal TNotifyEvent FOnTimer;
		protected internal int FInterval;
		protected internal TTimerThread FTimerThread;
		protected internal bool FRecreateThreads;
		protected internal TElSharedResource FTimerThreadCS;

		protected internal void SetInterval(int Value)
		{
			if (Value != FInterval)
			{
				FInterval = Value;
				FTimerThreadCS.WaitToWrite();
				try
				{
					if (FTimerThread != null)
					{
						FTimerThread.Interval = Value;
					}
				}
				finally
				{
					FTimerThreadCS.Done();
				}
			}
		}

		protected internal bool GetEnabled()
		{
			FTimerThreadCS.WaitToRead();
			try
			{
				if (FTimerThread != null)
				{
					return FTimerThread.Enabled;
				}
				else
					return false;
			}
			finally
			{
				FTimerThreadCS.Done();
			}
		}

		protected internal void SetEnabled(bool Value)
		{
			if (Value)
			{
				CreateTimerIfNeeded();
				FTimerThreadCS.WaitToWrite();
				try
				{
					FTimerThread.Enabled = true;
				}
				finally
				{
					FTimerThreadCS.Done();
				}
			}
			else
			{
				FTimerThreadCS.WaitToWrite();
				try
				{
					if (FTimerThread != null)
					{
						FTimerThread.Enabled = false;
						// With RecreateThreads, which is the default, the disabled thread is
						// discarded; the next SetEnabled(true) builds a fresh one through
						// CreateTimerIfNeeded.
						if (FRecreateThreads)
						{
							KillTimer();
						}
					}
				}
				finally
				{
					FTimerThreadCS.Done();
				}
			}
		}

		/// <summary>
		/// Runs on the timer task, not on the caller's thread, and reports this TElTimer as the
		/// sender.
		/// </summary>
		protected internal void HandleTimerEvent(object Sender)
		{
			if (FOnTimer != null)
				FOnTimer(this);
		}

		protected internal void CreateTimerIfNeeded()
		{
			FTimerThreadCS.WaitToWrite();
			try
			{
				if (FTimerThread == null)
				{
					FTimerThread = new TTimerThread();
					// The new thread starts disabled, so its loop only polls until SetEnabled
					// turns it on.
					FTimerThread.Enabled = false;
					FTimerThread.Thread = new Task(FTimerThread.Execute);
					// An Interval of 0 leaves the thread at its default of 1000 ms.
					if (FInterval != 0)
					{
						FTimerThread.Interval = FInterval;
					}
					FTimerThread.OnTimer += HandleTimerEvent;
					FTimerThread.Thread.Start();
				}
			}
			finally
			{
				FTimerThreadCS.Done();
			}
		}

		protected internal void KillTimer()
		{
			FTimerThreadCS.WaitToWrite();
			try
			{
				if (FTimerThread != null)
				{
					// Clearing the handler stops later ticks from the old task reaching this
					// timer; the task itself ends at its next TerminateNow check.
					FTimerThread.FOnTimer = null;
					FTimerThread.TerminateNow = true;
					FTimerThread = null;
				}
			}
			finally
			{
				FTimerThreadCS.Done();
			}
		}

		public TElTimer()
		{
			FInterval = 1000;
			FRecreateThreads = true;
			FTimerThread = null;
			FTimerThreadCS = new TElSharedResource();
		}

		public override void Destroy()
		{
			if (FTimerThread != null)
			{
				KillTimer();
			}
			object o = FTimerThreadCS;
			SBUtils.__Global.FreeAndNil(ref o);
			FTimerThreadCS = (TElSharedResource)o;
			base.Destroy();
		}

		public int Interval
		{
			get
			{
				return FInterval;
			}
			set
			{
				SetInterval(value);
			}
		}

		public bool Enabled
		{
			get
			{
				bool result = GetEnabled();
				return result;
			}
			set
			{
				SetEnabled(value);
			}
		}

		public bool RecreateThreads
		{
			get
			{
				return FRecreateThreads;
			}
			set
			{
				FRecreateThreads = value;
			}
		}

		public event TNotifyEvent OnTimer
		{
			add
			{
				FOnTimer = Delegate.Combine(FOnTimer, value) as TNotifyEvent;
			}
			remove
			{
				FOnTimer = Delegate.Remove(FOnTimer, value) as TNotifyEvent;
			}
		}
	}
}
