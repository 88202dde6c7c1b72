/*
 * Defines an exception that carries an integer error code alongside its message and optional inner
 * exception; the code is stored once at construction and read back through ErrorCode.
 */
using System;
using System.Diagnostics;

#pragma warning disable 1591

namespace BelleNex
{
	public class FileProcessingException : Exception
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly int errorCode;

		public FileProcessingException(int errorCode, string message) :
			this(errorCode, message, null)
		{ }

		public FileProcessingException(int errorCode, string message, Exception innerException) :
			base(message, innerException)
		{
			this.errorCode = errorCode;
		}

		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
		}
	}
}
