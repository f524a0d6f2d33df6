using System;

namespace DataStreams.Common
{
	/// <summary>
	/// Base of the readers: holds the values of the current record and the reader's state.
	/// </summary>
	public abstract class ReaderBase : IDisposable
	{
		/// <summary>
		/// Values of the current record; readers grow the array as they need, so it starts non-empty.
		/// </summary>
		protected string[]				values = new string[10];
		protected ulong					currentRecord;
		protected int					columnsCount;
		protected bool					disposed;

		/// <summary>
		/// Reads the next record into the values.
		/// </summary>
		public abstract bool ReadRecord();

		/// <summary>
		/// Gets the number of records read so far.
		/// </summary>
		public ulong CurrentRecord
		{
			get
			{
				return currentRecord;
			}
		}

		/// <summary>
		/// Gets the value of the specified column in the current record, or an empty string when
		/// the record has no such column.
		/// </summary>
		public string this[int columnIndex]
		{
			get
			{
				CheckDisposed();
				if (columnIndex > -1 && columnIndex < columnsCount)
					return values[columnIndex];
				else
					return "";
			}
		}

		/// <summary>
		/// Gets a copy of the values of the current record.
		/// </summary>
		public string[] Values
		{
			get
			{
				CheckDisposed();
				string[] returnValues = new string[columnsCount];
				Array.Copy(values, returnValues, columnsCount);
				return returnValues;
			}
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
