/*
 * Default ILogger that writes each message as one trace line prefixed with its level.
 */
using System;
using System.Diagnostics;

namespace ZalriLio.Legacy.CommandLine.Logging
{
	internal class TraceLogger : ILogger
	{
		public void Fatal(string message)
		{
			Trace.WriteLine("Fatal:" + message);
		}

		/// <summary>
		/// The exception goes out as its own trace line after the message.
		/// </summary>
		public void Info(string message, Exception e)
		{
			Trace.WriteLine("Info:" + message);
			Trace.WriteLine(e);
		}

		public void Debug(string message)
		{
			Trace.WriteLine("Debug:" + message);
		}

		public void Info(string message)
		{
			Trace.WriteLine("Info:" + message);
		}

		public void Warn(string message)
		{
			Trace.WriteLine("Warn:" + message);
		}
	}
}
