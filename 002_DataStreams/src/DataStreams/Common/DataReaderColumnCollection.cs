namespace DataStreams.Common
{
	/// <summary>
	/// The columns of a data reader, in field order.
	/// </summary>
	public abstract class DataReaderColumnCollection : NamedColumnCollection
	{
		/// <summary>
		/// Adds a column to the end of the collection.
		/// </summary>
		public void Add(DataReaderColumn column)
		{
			base.Add(column);
		}

		/// <summary>
		/// Adds a named column to the end of the collection.
		/// </summary>
		public void Add(DataReaderColumn column, string columnName)
		{
			base.Add(column, columnName);
		}

		public new DataReaderColumn this[int columnIndex]
		{
			get
			{
				return base[columnIndex] as DataReaderColumn;
			}
			set
			{
				base[columnIndex] = value;
			}
		}

		public new DataReaderColumn this[string columnName]
		{
			get
			{
				return base[columnName] as DataReaderColumn;
			}
			set
			{
				base[columnName] = value;
			}
		}
	}
}
