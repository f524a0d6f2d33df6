/*
 * Logging sink with fatal, warning, info and debug levels; one info overload also takes an
 * exception.
 */
using System;

namespace ZalriLio.Legacy.CommandLine.Logging
{
	public interface ILogger
	{
		void Fatal(string message);

		void Info(string message, Exception e);

		void Debug(string message);

		void Info(string message);

		void Warn(string message);
	}
}
