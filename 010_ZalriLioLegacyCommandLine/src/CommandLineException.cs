using System;
using System.Runtime.Serialization;

namespace ZalriLio.Legacy.CommandLine
{
	/// <summary>
	/// A fault in the command line or its definition. The thrower sets ExitCode.Value first, so the
	/// exception carries the message and the exit code tells the kind.
	/// </summary>
	[Serializable]
	public class CommandLineException : Exception
	{
		public CommandLineException()
		{
		}

		public CommandLineException(string message) : base(message)
		{
		}

		public CommandLineException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected CommandLineException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
