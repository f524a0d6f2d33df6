// Stand-in for the comparison engine's FileTable (ZalriLio.SQLCompare.Engine): a FILETABLE, whose
// fixed columns come with the table. Registration reads none.

namespace ZalriLio.SQLCompare.Engine
{
    public class FileTable : Table
    {
        public FileTable(Database database, string owner, string name) : base(database, owner, name)
        {
        }

        public Fields AllFields { get; } = new Fields();
    }
}
