// Stand-in for the backup reader's BackupSet (ZalriLio.BackupReader), a maker library that SQL
// Doc's command line only names to keep an assembly reference; it reads no backup.

namespace ZalriLio.BackupReader
{
    public class BackupSet
    {
    }
}
