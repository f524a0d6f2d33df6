/*
 * Event arguments that hand one IDatabase to handlers; the internal constructor keeps creation
 * inside this assembly.
 */
using System;
using System.ComponentModel;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Hides the type from editor completion lists; code can still use it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DatabaseEventArgs : EventArgs
    {
        internal DatabaseEventArgs(IDatabase database)
        {
            Database = database;
        }

        public IDatabase Database { get; }
    }
}
