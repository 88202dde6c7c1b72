/*
 * Holds one immutable log entry and writes it as a text block: three "## " header lines with
 * number, event-type display name and creation time, then the message and, if present, the
 * exception. Display names come from application resources and are cached in static fields after
 * the first lookup.
 */
using System;
using System.IO;
using System.Windows;

namespace BelleNex
{
	internal sealed class LogRecord : IComparable<LogRecord>
	{
		public readonly uint Index;
		private readonly LogEventType _eventType;
		private readonly DateTime _created;
		private readonly string _message;
		private readonly Exception _exception;

		public LogRecord(uint index, LogEventType eventType, string message, Exception exception)
		{
			// The check runs before trimming, so a message that is only one newline passes and is
			// stored empty. At most one trailing newline is removed.
			if(string.IsNullOrEmpty(message))
				throw new System.ArgumentException("Строка не может быть пустой или null.", nameof(message));

			if(message.EndsWith(Environment.NewLine))
				message = message.Remove(message.Length - Environment.NewLine.Length);

			Index = index;
			_eventType = eventType;
			// Local time; CompareTo and the log window's sort both use it.
			_created = DateTime.Now;
			_message = message;
			_exception = exception;
		}

		public LogEventType EventType => _eventType;

		public DateTime CreationTime => _created;

		public string Message => _message;

		public Exception Exception => _exception;

		#region IComparable<LogEvent> Members
		/// <summary>
		/// Orders by creation time only, so records from the same tick compare equal whatever their
		/// Index.
		/// </summary>
		int IComparable<LogRecord>.CompareTo(LogRecord other)
		{
			return _created.CompareTo(other._created);
		}
		#endregion

		#region Методы
		public void Write(TextWriter writer, bool writeExtendedErrorInfo)
		{
			writer.Write("## ");
			writer.WriteLine(Index);
			writer.Write("## ");
			writer.WriteLine(EventTypeString);
			writer.Write("## ");
			writer.WriteLine(_created.ToString("yyyy-MM-dd HH:mm:ss.ffff"));
			writer.WriteLine(_message);
			if(_exception != null)
			{
				writer.WriteLine();
				writer.Write("Exception: ");
				writer.WriteLine(_exception.Message);
				// Stack traces, including those of every inner exception, are written only when
				// extended info is on; otherwise only the outer message appears.
				if(writeExtendedErrorInfo)
				{
					writer.WriteLine("Stack trace: ");
					writer.WriteLine(_exception.StackTrace);

					for(Exception inner = _exception.InnerException; inner != null; inner = inner.InnerException)
					{
						writer.Write("Inner exception: ");
						writer.WriteLine(inner.Message);
						writer.WriteLine("Stack trace: ");
						writer.WriteLine(inner.StackTrace);
					}
				}
			}
		}
		#endregion

		#region Свойства
		private string EventTypeString
		{
			get
			{
				switch(_eventType)
				{
				case LogEventType.Information: return LogRecord.Information;
				case LogEventType.Warning: return LogRecord.Warning;
				case LogEventType.Error: return LogRecord.Error;
				// Other values skip the resource lookup and print the enum name.
				default: return _eventType.ToString();
				}
			}
		}

		#region Отображаемые названия типов событий
		private static string dnInformation;        /// <summary>Имя события LogEventType.Information для отображения.</summary>
		internal static string Information
		{
			get
			{
				if(dnInformation == null)
				{
					dnInformation = toString(LogEventType.Information);
				}
				return dnInformation;
			}
		}

		private static string dnWarning;            /// <summary>Имя события LogEventType.Warning для отображения.</summary>
		internal static string Warning
		{
			get
			{
				if(dnWarning == null)
				{
					dnWarning = toString(LogEventType.Warning);
				}
				return dnWarning;
			}
		}

		private static string dnError;              /// <summary>Имя события LogEventType.Error для отображения.</summary>
		internal static string Error
		{
			get
			{
				if(dnError == null)
				{
					dnError = toString(LogEventType.Error);
				}
				return dnError;
			}
		}

		/// <summary>
		/// Looks up "displayName_EventLogEntry_" plus the enum name and falls back to that name, so
		/// a missing resource still yields readable text.
		/// </summary>
		private static string toString(LogEventType evt)
		{
			string key = evt.ToString();
			string result = (string)App.Current.Resources["displayName_EventLogEntry_" + key];
			return result ?? key;
		}
		#endregion
		#endregion
	}
}
