using System;
using System.Runtime.Serialization;

namespace ZalriLio.Legacy.CommandLine
{
	/// <summary>
	/// A CommandLineException signalling that executing a command failed.
	/// </summary>
	[Serializable]
    public class ExecutionException : CommandLineException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExecutionException"/> class.
		/// </summary>
		public ExecutionException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExecutionException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		public ExecutionException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExecutionException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">Inner exception.</param>
		public ExecutionException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExecutionException"/> class.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Streaming context.</param>
		protected ExecutionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

	}
}
