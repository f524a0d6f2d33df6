using System;
using System.IO;
using System.Text;

namespace DataStreams.Common
{
	/// <summary>
	/// Base of the writers: holds the output and the writer's state.
	/// </summary>
	public abstract class WriterBase : IDisposable
	{
		protected string				fileName;
		protected Encoding				encoding;
		protected TextWriter			outputStream;
		/// <summary>
		/// Set once outputStream exists; only then is it disposed with the writer.
		/// </summary>
		protected bool					initialized;
		protected bool					disposed;

		/// <summary>
		/// Creates the output file named by fileName, replacing any file already there.
		/// </summary>
		protected void Init()
		{
			outputStream = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read), encoding);
			initialized = true;
		}

		protected void CheckDisposed()
		{
			if (disposed)
				throw new ObjectDisposedException(GetType().FullName, "This object has been previously disposed. Methods on this object can no longer be called.");
		}

		public void Close()
		{
			Dispose();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			disposed = true;
		}
	}
}
