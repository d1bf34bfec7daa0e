using System;

namespace SBThreading
{
	/// <summary>
	/// A worker thread running Execute. Created suspended, it starts on Resume; Terminate only
	/// sets Terminated, which Execute is expected to poll.
	/// </summary>
	public abstract class TElThread : SBUtils.TSBDisposableBase
	{
		readonly System.Threading.Thread FThread;
		volatile bool FTerminated;
		bool FStarted;
		bool FFreeOnTerminate;

		protected TElThread(bool CreateSuspended) : base()
		{
			FThread = new System.Threading.Thread(Run);
			FThread.IsBackground = true;
			if (!CreateSuspended)
				Resume();
		}

		void Run()
		{
			try
			{
				Execute();
			}
			finally
			{
				if (FFreeOnTerminate)
					Free();
			}
		}

		protected abstract void Execute();

		/// <summary>
		/// Starts the thread if it has not run yet.
		/// </summary>
		public void Resume()
		{
			lock (FThread)
			{
				if (FStarted)
					return;
				FStarted = true;
			}
			FThread.Start();
		}

		public void Terminate()
		{
			FTerminated = true;
		}

		public bool Terminated
		{
			get { return FTerminated; }
		}

		public bool FreeOnTerminate
		{
			get { return FFreeOnTerminate; }
			set { FFreeOnTerminate = value; }
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public static MetaClass Instance
			{
				get { return fInstance; }
			}

			public virtual Type ActualType
			{
				get { return typeof(TElThread); }
			}

			public virtual object @new(bool CreateSuspended)
			{
				throw new Exception("abstract method");
			}
		}
	}

	public class __Global
	{
		public static void Sleep(int Milliseconds)
		{
			System.Threading.Thread.Sleep(Milliseconds);
		}
	}
}
