using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace SBThreading
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// Blocks the calling thread for the given number of milliseconds.
		/// </summary>
		public static void Sleep(int Milliseconds)
		{
			Thread.Sleep(Milliseconds);
		}
	}

	/// <summary>
	/// A worker that runs Execute on a thread of its own. Created suspended, it starts on Resume;
	/// Terminate only sets Terminated, which Execute is expected to poll.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public abstract class TElThread : SBUtils.TSBDisposableBase
	{
		private Task FTask;
		private volatile bool FTerminated;
		private readonly object FLock = new object();

		protected abstract void Execute();

		public TElThread(bool CreateSuspended) : base()
		{
			if (!CreateSuspended)
				Resume();
		}

		/// <summary>
		/// Starts the thread; does nothing once it has started.
		/// </summary>
		public void Resume()
		{
			lock (FLock)
			{
				if (FTask == null)
					FTask = Task.Factory.StartNew(Run, TaskCreationOptions.LongRunning);
			}
		}

		private void Run()
		{
			try
			{
				Execute();
			}
			finally
			{
				Finished = true;
				if (FreeOnTerminate)
					Dispose();
			}
		}

		public void Terminate()
		{
			FTerminated = true;
		}

		public bool Terminated
		{
			get { return FTerminated; }
		}

		public bool Finished { get; private set; }

		/// <summary>
		/// Dispose the object when Execute returns.
		/// </summary>
		public bool FreeOnTerminate { get; set; }

		public virtual TElThread.MetaClass GetMetaClass()
		{
			return TElThread.MetaClass.fInstance;
		}

		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}

			public virtual Type ActualType
			{
				get { return typeof(TElThread); }
			}

			/// <summary>
			/// The base class is abstract; each worker class creates its own instances.
			/// </summary>
			public virtual object @new(bool CreateSuspended)
			{
				throw new NotSupportedException("Abstract class " + ActualType.Name);
			}
		}
	}
}
