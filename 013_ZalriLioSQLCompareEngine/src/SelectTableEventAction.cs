/*
 * Numbers the actions a user can take on the tables in a data comparison. These cover selecting
 * items, columns and key columns, choosing a key, setting left or right where clauses, and mapping
 * tables, columns and owners. The values run from 0 to 18 with no gaps.
 */
namespace ZalriLio.SQLCompare.Engine
{
	using System.ComponentModel;

	/// <summary>
	/// EditorBrowsableState.Never hides the type and its members from IntelliSense in other
	/// projects.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum SelectTableEventAction
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		None = 0,
		[EditorBrowsable(EditorBrowsableState.Never)]
		SelectAll = 1,
		[EditorBrowsable(EditorBrowsableState.Never)]
		SelectItem = 2,
		[EditorBrowsable(EditorBrowsableState.Never)]
		DeselectAll = 3,
		[EditorBrowsable(EditorBrowsableState.Never)]
		DeselectItem = 4,
		[EditorBrowsable(EditorBrowsableState.Never)]
		SelectColumn = 5,
		[EditorBrowsable(EditorBrowsableState.Never)]
		DeselectColumn = 6,
		[EditorBrowsable(EditorBrowsableState.Never)]
		UseKey = 7,
		[EditorBrowsable(EditorBrowsableState.Never)]
		UseCustomKey = 8,
		[EditorBrowsable(EditorBrowsableState.Never)]
		SelectColumnAsKey = 9,
		[EditorBrowsable(EditorBrowsableState.Never)]
		DeselectColumnAsKey = 10,
		[EditorBrowsable(EditorBrowsableState.Never)]
		SetLeftWhereClause = 11,
		[EditorBrowsable(EditorBrowsableState.Never)]
		SetRightWhereClause = 12,
		[EditorBrowsable(EditorBrowsableState.Never)]
		MapTables = 13,
		[EditorBrowsable(EditorBrowsableState.Never)]
		UnmapTables = 14,
		[EditorBrowsable(EditorBrowsableState.Never)]
		MapColumn = 15,
		/// <summary>
		/// 0x10 is 16, so it continues the sequence after MapColumn = 15.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		UnmapColumns = 0x10,
		/// <summary>
		/// 0x11 is 17, and UnmapOwners follows as 18.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		MapOwners = 0x11,
		[EditorBrowsable(EditorBrowsableState.Never)]
		UnmapOwners = 18
	}
}
