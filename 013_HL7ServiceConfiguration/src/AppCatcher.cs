using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace HL7ServiceConfiguration
{
	/// <summary>
	/// Keeps the program to one instance. The first instance holds a lock on a file in the temp
	/// folder for as long as it runs; a later instance cannot take that lock and so finds it.
	/// </summary>
	static class AppCatcher
	{
		private static FileStream _lockFile;

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// True when another instance of the program already runs.
		/// </summary>
		public static bool FindApp()
		{
			try
			{
				_lockFile = new FileStream(Path.Combine(Path.GetTempPath(), "HL7ServiceConfiguration.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				_lockFile.Lock(0, 1);
				return false;
			}
			catch (IOException)
			{
				return true;
			}
		}

		/// <summary>
		/// Restores the window of the running instance and brings it to the front. Where the
		/// window functions are missing (not Windows) nothing is done.
		/// </summary>
		public static void BringToFront()
		{
			Process current = Process.GetCurrentProcess();
			foreach (Process p in Process.GetProcessesByName(current.ProcessName))
			{
				if (p.Id == current.Id || p.MainWindowHandle == IntPtr.Zero)
					continue;
				try
				{
					ShowWindow(p.MainWindowHandle, 9);
					SetForegroundWindow(p.MainWindowHandle);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
