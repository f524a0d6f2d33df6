// Stand-in for the comparison engine's IDataSource (ZalriLio.SQLCompare.Engine): where a
// compared database comes from (a live server, a scripts folder, nothing).

namespace ZalriLio.SQLCompare.Engine
{
    public interface IDataSource
    {
        string ServerName { get; set; }
        string DatabaseName { get; set; }
        bool IsValid { get; }
        bool IsWriteable { get; }
        IDataSource Clone();
        bool IsDifferentSource(IDataSource newDataSource);
    }
}
