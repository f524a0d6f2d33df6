/*
 * Holds a table's creation and last modification times.
 */
using System;

namespace ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery
{
    public sealed class TableInfo
    {
        public DateTime Create { get; set; }
        public DateTime Modify { get; set; }
    }
}
