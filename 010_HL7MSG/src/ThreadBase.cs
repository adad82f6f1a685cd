using System;
using System.Threading;
using System.Configuration;

namespace HL7MSG
{
	/// <summary>
	/// Base class for the worker threads. The stop flag is static and shared by every subclass, so
	/// Stop on one worker also ends the loops of the others.
	/// </summary>
	public class ThreadBase : IThreadInterface
	{
		/// <summary>
		/// Indicates whether the worker thread should stop.
		/// </summary>
		/// <value><c>true</c> to stop; otherwise, <c>false</c>.</value>
		static protected bool isStopped;

		/// <summary>
		/// Gets a value indicating whether the worker thread should continue to run.
		/// </summary>
		/// <value><c>true</c> if running; otherwise, <c>false</c>.</value>
		public static bool IsRunning
		{
			get { return !isStopped; }
		}

		protected Thread _WorkerThread;
		protected string _ThreadName = "";

		protected Configuration _config;

		#region " Constructor "

		/// <summary>
		/// Initializes a new instance of the <see cref="ThreadBase"/> class.
		/// </summary>
		/// <param name="threadName">Name of the thread.</param>
		/// <param name="config">The config.</param>
		public ThreadBase(string threadName, Configuration config)
		{
			_ThreadName = threadName;
			_config = config;
		}

		#endregion " Constructor "

		public void ResetConfig(Configuration config)
		{
			_config = config;
		}

		protected virtual void ServiceWorkerMethod()
		{
		}

		/// <summary>
		/// Clears the shared flag, then creates a new thread only when none exists or the previous
		/// one has finished; calling Start on a running worker does nothing else.
		/// </summary>
		public void Start()
		{
			ThreadBase.isStopped = false;

			// if the thread doesn't exist OR
			// if the thread has stopped then start/restart the thread
			if (_WorkerThread == null || (_WorkerThread.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped)) != 0)
			{
				_WorkerThread = new Thread(new ThreadStart(ServiceWorkerMethod));
				_WorkerThread.Start();
			}
		}

		/// <summary>
		/// Sets the flag before aborting, so a worker that catches the abort leaves its loops. When
		/// called from the worker itself, Abort ends the current thread.
		/// </summary>
		public void Stop()
		{
			ThreadBase.isStopped = true;
			if (_WorkerThread != null && _WorkerThread.IsAlive)
			{
				try
				{
					_WorkerThread.Abort();
				}
				catch (Exception) { }
				Logger.Information(_ThreadName + " thread stopped.", 19);
			}
		}

		/// <summary>
		/// Pause and Resume only write a log entry; the worker keeps running.
		/// </summary>
		public void Pause()
		{
			Logger.Information(_ThreadName + " thread paused.", 20);
		}
		public void Resume()
		{
			Logger.Information(_ThreadName + " thread resumed.", 21);
		}

		/// <summary>
		/// Parses space-separated hexadecimal byte values; runs of spaces are skipped. Example: "0B
		/// 1C" gives {0x0B, 0x1C}, and an empty string gives an empty array. A bad token raises an
		/// exception with only the message text kept.
		/// </summary>
		protected void CheckAndGetPrefixSuffix(ref byte[] PrefSuff, string StrToParse)
		{
			try
			{
				string[] tmp = StrToParse.Split(' ');
				int arrLength = 0;
				for (int i = 0; i < tmp.Length; i++)
				{
					if (tmp[i] != "")
						arrLength += 1;
				}
				PrefSuff = new byte[arrLength];
				arrLength = 0;
				for (int i = 0; i < tmp.Length; i++)
				{
					if (tmp[i] != "")
					{
						PrefSuff[arrLength] = Convert.ToByte(tmp[i], 16);
						arrLength += 1;
					}
				}
			}
			catch (Exception e)
			{
				throw new Exception(e.Message);
			}
		}
	}
}
