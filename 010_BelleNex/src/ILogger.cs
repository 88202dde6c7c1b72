/*
 * Defines logging severities, a bit-valued log mode, and a logger interface whose error and trace
 * writes are tagged with a source file path.
 */
namespace BelleNex
{
	public enum LogEventType
	{ 
		Information = 0x00000000,
		Warning = 0x00000001,
		Error = 0x00000002,
	}

	public enum WriteLogMode
	{
		None = 0,
		LogNormal = 0x00000001,
		LogExtras = 0x00000002,
	}

	public interface ILogger
	{
		void WriteEntry(LogEventType eventType, string message, System.Exception exception);
		void WriteEntry(LogEventType eventType, string message);

		void LogOperation(string text);
		void LogWriteError(string sourceFilePath, string text);
		void LogWriteTrace(string sourceFilePath, string text);
	}
}
