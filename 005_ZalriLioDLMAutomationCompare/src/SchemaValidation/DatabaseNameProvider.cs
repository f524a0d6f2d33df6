/*
 * Builds a database name by appending a new GUID to a fixed prefix, so each call yields a
 * different name.
 */
using System;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    internal class DatabaseNameProvider : IDatabaseNameProvider
    {
        public const string Prefix = "dlmautomation_";

        public string GetName()
        {
            return $"{Prefix}{Guid.NewGuid()}";
        }
    }
}
