/*
 * Flags choosing which kinds of record a comparison includes and which data reader it uses.
 */
namespace ZalriLio.SQLCompare.Engine
{
    using System;

    [System.Flags]
    public enum SessionSettings
    {
        IncludeDifferentRecords = 2,
        IncludeIdenticalRecords = 1,
        IncludeRecordsInOne = 4,
        IncludeRecordsInTwo = 8,
        UseDotNETSQLDataReader = 0x10,
        UseLargeBlobSQLDataReader = 0x20,
        /// <summary>
        /// 15 is the first four flags combined (1|2|4|8), so it excludes both reader flags.
        /// </summary>
        Default = 15
    }
}
