using System;
using System.IO;

namespace BelleNex
{
	/// <summary>
	/// Allows to easily create log entries using Write/WriteLine methods as in regular StringWriter.
	/// </summary>
	sealed class LogWriter:StringWriter
	{
		private bool _discard;

		public LogWriter()
		{
			LogEventType = LogEventType.Information;
		}

		public string sourceFileName { get; set; }

		public LogEventType LogEventType { get; set; }

		public Exception Exception { get; set; }

		/// <summary>
		/// On dispose the collected text is sent as one log entry, unless Discard was called or
		/// there is neither text nor an exception.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && !_discard)
			{
				string message = ToString();
				if (!string.IsNullOrEmpty(message) || Exception != null)
				{
					FolderScaner.Logger.WriteEntry(LogEventType, message, Exception);
				}
			}
			base.Dispose(disposing);
		}

		internal void Discard()
		{
			_discard = true;
		}
	}
}
