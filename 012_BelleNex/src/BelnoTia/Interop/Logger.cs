using System;
using System.Diagnostics;
using BelnoTia.Interop.SLLogDll;

namespace BelnoTia.Interop
{
	/// <summary>
	/// Sends operation, error and trace lines to the SLLog COM sender under the owner name given at
	/// construction. Where the SLLog server is not registered the lines go to System.Diagnostics.Trace.
	/// </summary>
	internal sealed class Logger
	{
		private readonly string _owner;
		private readonly ISLLSLogSender _sender;

		public Logger(string friendlyName)
		{
			_owner = friendlyName;
			try
			{
				_sender = new SLLSLogSender();
				_sender.SetOwner(friendlyName);
			}
			catch(Exception)
			{
				_sender = null;
			}
		}

		public void WriteOperationInfo(object source, string text)
		{
			Write(source, "Operation", text);
		}

		public void WriteError(object source, string text)
		{
			Write(source, "Error", text);
		}

		public void WriteTrace(object source, string text)
		{
			Write(source, "Trace", text);
		}

		private void Write(object source, string type, string text)
		{
			string sourceName = (source != null) ? source.ToString() : _owner;
			try
			{
				if(_sender != null)
				{
					_sender.Log(sourceName, type, text);
					return;
				}
			}
			catch(Exception)
			{
			}
			Trace.WriteLine(string.Format("{0} [{1}] {2}", sourceName, type, text));
		}
	}
}
