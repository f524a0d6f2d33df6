using System;
using System.Runtime.Serialization;

namespace ZalriLio.Legacy.CommandLine
{
	/// <summary>
	/// An ExecutionException for failures after which execution cannot go on.
	/// </summary>
	[Serializable]
	public class FatalExecutionException : ExecutionException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FatalExecutionException"/> class.
		/// </summary>
		public FatalExecutionException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FatalExecutionException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		public FatalExecutionException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FatalExecutionException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">Inner exception.</param>
		public FatalExecutionException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FatalExecutionException"/> class.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Streaming context.</param>
		protected FatalExecutionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
