using System;
using System.Diagnostics;

namespace HL7MSG
{
	/// <summary>
	/// Writes to the Windows event log under a fixed source and also raises LogEvent for in-process
	/// listeners.
	/// </summary>
	public class Logger
	{
		// Event to allow information sent to the event log to be also sent to listeners
		public static event LogEventHandler LogEvent;
		private static bool _started = true;

		public static bool Started
		{
			set { _started = value; }
			get { return _started; }
		}

		private static string mAppName = "";
		// create log structure if it doesn't exist
		static Logger()
		{
			try
			{
				mAppName = "LanveLia";

				// When the source is registered without its log, it is deleted and created again
				// under a log of the same name. This needs administrative rights; on failure,
				// writing to the event log is turned off.
				if (!EventLog.Exists(mAppName) || !EventLog.SourceExists(mAppName))
				{
					if (!EventLog.Exists(mAppName) && EventLog.SourceExists(mAppName))
					{
						EventLog.DeleteEventSource(mAppName);
					}

					EventLog.CreateEventSource(mAppName, mAppName);
				}
			}
			catch (Exception)
			{
				_started = false;
			}
		}

		/// <summary>
		/// Writes the specified message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="type">The type.</param>
		/// <param name="eventID">The event ID.</param>
		public static void Write(String message, EventLogEntryType type, int eventID)
		{
			// shorten message in event it is too long
			String shortMessage = message.Length > 5000 ? message.Substring(0, 5000) : message;

			if (Started)
			{
				EventLog.WriteEntry(mAppName, shortMessage, type, eventID);
			}
			// notify listeners of event
			if (LogEvent != null)
			{
				LogEvent(new LogEventArgs(type, shortMessage));
			}
		}

		public delegate void LogEventHandler(Logger.LogEventArgs e);

		public class LogEventArgs : EventArgs
		{
			/// <summary>
			/// Message
			/// </summary>
			public string Message;
			/// <summary>
			/// Type
			/// </summary>
			public EventLogEntryType Type;

			/// <summary>
			/// Initializes a new instance of the <see cref="LogEventArgs"/> class.
			/// </summary>
			/// <param name="et">The et.</param>
			/// <param name="message">The message.</param>
			public LogEventArgs(EventLogEntryType et, string message)
			{
				Type = et;
				Message = message;
			}
		}

		/// <summary>
		/// Informations the specified message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="eventID">The event ID.</param>
		public static void Information(String message, int eventID)
		{
			Write(message, EventLogEntryType.Information, eventID);
		}

		/// <summary>
		/// Warnings the specified message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="eventID">The event ID.</param>
		public static void Warning(String message, int eventID)
		{
			Write(message, EventLogEntryType.Warning, eventID);
		}

		/// <summary>
		/// Errors the specified message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="eventID">The event ID.</param>
		/// <param name="ex">The exception.</param>
		public static void Error(String message, Exception ex, int eventID)
		{
			String errntMess = message;
			if (ex != null)
			{
				errntMess += ((message != "") ? Environment.NewLine : "") + ex.Message;
				if (ex.InnerException != null && ex.InnerException.Message != null && ex.InnerException.Message != "")
				{
					String innerMessage = ex.InnerException.Message;
					if (innerMessage.Length > 1000)
						innerMessage = innerMessage.Substring(0, 1000);

					errntMess += Environment.NewLine + innerMessage;
				}
				errntMess += Environment.NewLine + ex.StackTrace;
			}

			Write(errntMess, EventLogEntryType.Error, eventID);
		}
	}
}
