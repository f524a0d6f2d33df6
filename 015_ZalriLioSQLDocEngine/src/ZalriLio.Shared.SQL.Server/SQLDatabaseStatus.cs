using System;

namespace ZalriLio.Shared.SQL.Server
{
    /// <summary>
    /// A Flags enum, so states combine: Restoring | Suspect is 9, and Normal is none set.
    /// </summary>
    [Flags]
    public enum SQLDatabaseStatus
    {
        Normal = 0,
        Restoring = 1,
        Recovering = 2,
        RecoveryPending = 4,
        Suspect = 8,
        Emergency = 16,
        Offline = 32
    }
}
