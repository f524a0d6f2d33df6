/*
 * Disposable database handle exposing its connection.
 */
using System;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    public interface IDatabase : IDisposable
    {
        DatabaseConnection DatabaseConnection { get; }
    }
}
