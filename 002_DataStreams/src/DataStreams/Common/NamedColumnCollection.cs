using System.Collections;

namespace DataStreams.Common
{
	/// <summary>
	/// An ordered collection of columns, each one optionally named; the typed collections of the
	/// readers and writers derive from it.
	/// </summary>
	public abstract class NamedColumnCollection
	{
		private ArrayList					columns = new ArrayList();
		private ArrayList					names = new ArrayList();
		private Hashtable					indexes = new Hashtable();

		protected void Add(object column)
		{
			Add(column, null);
		}

		protected void Add(object column, string columnName)
		{
			if (columnName != null)
				indexes[columnName] = columns.Count;
			columns.Add(column);
			names.Add(columnName);
		}

		/// <summary>
		/// Gets the number of columns in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return columns.Count;
			}
		}

		/// <summary>
		/// Gets the names of the named columns.
		/// </summary>
		public ICollection Names
		{
			get
			{
				return indexes.Keys;
			}
		}

		/// <summary>
		/// Gets the index of the column with the specified name, or -1 when no column has it.
		/// </summary>
		public int GetIndex(string columnName)
		{
			object index = columnName == null ? null : indexes[columnName];
			return index == null ? -1 : (int)index;
		}

		/// <summary>
		/// Gets the name of the column at the specified index, or null when it has none.
		/// </summary>
		internal string GetName(int columnIndex)
		{
			return names[columnIndex] as string;
		}

		protected object this[int columnIndex]
		{
			get
			{
				return columns[columnIndex];
			}
			set
			{
				columns[columnIndex] = value;
			}
		}

		/// <summary>
		/// Gets the column with the specified name, or null; setting an unknown name adds the column.
		/// </summary>
		protected object this[string columnName]
		{
			get
			{
				int index = GetIndex(columnName);
				return index > -1 ? columns[index] : null;
			}
			set
			{
				int index = GetIndex(columnName);
				if (index > -1)
					columns[index] = value;
				else
					Add(value, columnName);
			}
		}
	}
}
