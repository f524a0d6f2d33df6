/*
 * Static front that forwards each log call to one shared ILogger. Until Initialize is called it
 * uses a TraceLogger and writes a warning trace line before every forwarded call.
 */
using System;
using System.Diagnostics;

namespace ZalriLio.Legacy.CommandLine.Logging
{
	public static class Logger
	{
		public static void Initialize(ILogger logger)
		{
			s_Logger = logger;
		}

		public static void Fatal(string message)
		{
			Inner.Fatal(message);
		}

		public static void Info(string message, Exception e)
		{
			Inner.Info(message, e);
		}

		public static void Debug(string message)
		{
			Inner.Debug(message);
		}

		public static void Info(string message)
		{
			Inner.Info(message);
		}

		public static void Warn(string message)
		{
			Inner.Warn(message);
		}

		/// <summary>
		/// After Initialize with null, every later call throws, because the result is used without
		/// a check.
		/// </summary>
		private static ILogger Inner
		{
			get
			{
				if (s_Logger is TraceLogger)
				{
					Trace.WriteLine("Warning: CommandLine logger has not been intialized!  To initialize");
				}
				return s_Logger;
			}
		}

		private static ILogger s_Logger = new TraceLogger();
	}
}
