namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Values rise with release order, so a numeric comparison orders the versions.
    /// </summary>
    public enum SqlServerVersion
    {
        /// <summary>
        /// Version is unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// SQL Server version 7.0
        /// </summary>
        Sql70 = 1,
        /// <summary>
        /// SQL Server version 2000
        /// </summary>
        Sql2000 = 2,
        /// <summary>
        /// SQL Server version 2005
        /// </summary>
        Sql2005 = 3,
        /// <summary>
        /// SQL Server version 2008
        /// </summary>
        Sql2008 = 4,
        /// <summary>
        /// SQL Server version 2012
        /// </summary>
        Sql2012 = 5,
        /// <summary>
        /// SQL Server version 2014
        /// </summary>
        Sql2014 = 6,
        /// <summary>
        /// SQL Server version 2016
        /// </summary>
        Sql2016 = 7
    }
}
