/*
 * Implements the SQL query executor interface by wrapping each method of another executor in its
 * own Cache object. The constructor gives every underlying method to a Cache as a delegate. Each
 * public method passes its arguments straight to the matching Cache's Get and returns its result.
 * No method here calls the underlying executor directly; whether and when it runs is decided by
 * Cache.
 */
using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.Utils;
using ZalriLio.Shared.SQL.Server;

namespace ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery
{
  internal class CachedSQLQueryExecutor : ISQLQueryExecutor
  {
    /// <summary>
    /// In each Cache, the last type argument is the result type and the ones before it are the
    /// wrapped method's argument types, in order.
    /// </summary>
    private readonly Cache<IProject, Dictionary<string, string>> m_GetAdvancedServerSettingsCache;
    private readonly Cache<IProject, Dictionary<string, string>> m_GetBasicServerPropertiesCache;
    private readonly Cache<IProject, Dictionary<string, string>> m_GetBasicServerSettingsCache;
    private readonly Cache<IProject, string, DatabaseInfo> m_GetDatabaseInfoCache;
    private readonly Cache<IProject, string, string, string, string> m_GetTableRowCountCache;
    private readonly Cache<IProject, IEnumerable<TrustedAssembly>> m_GetTrustedAssemblies;
    private readonly Cache<IProject, SQLServerVersion> m_GetVersionCache;
    private readonly Cache<IProject, string, string, TableInfo> m_GetViewTableInformationCache;
    private readonly Cache<IProject, bool> m_IsAzureCache;

    /// <summary>
    /// The underlying executor is not stored as a field. Only the delegates bound to it are kept,
    /// and it stays reachable through them.
    /// </summary>
    public CachedSQLQueryExecutor(ISQLQueryExecutor underlying)
    {
      // Each method group conversion needs the underlying method's signature to match the Cache's
      // type arguments. A signature change in the interface must be copied into these fields.
      m_IsAzureCache = new Cache<IProject, bool>(underlying.IsAzure);
      m_GetBasicServerPropertiesCache = new Cache<IProject, Dictionary<string, string>>(underlying.GetBasicServerProperties);
      m_GetBasicServerSettingsCache = new Cache<IProject, Dictionary<string, string>>(underlying.GetBasicServerSettings);
      m_GetAdvancedServerSettingsCache = new Cache<IProject, Dictionary<string, string>>(underlying.GetAdvancedServerSettings);
      m_GetDatabaseInfoCache = new Cache<IProject, string, DatabaseInfo>(underlying.GetDatabaseInfo);
      m_GetTableRowCountCache = new Cache<IProject, string, string, string, string>(underlying.GetTableRowCount);
      m_GetViewTableInformationCache = new Cache<IProject, string, string, TableInfo>(underlying.GetViewTableInformation);
      m_GetVersionCache = new Cache<IProject, SQLServerVersion>(underlying.GetVersion);
      m_GetTrustedAssemblies = new Cache<IProject, IEnumerable<TrustedAssembly>>(underlying.GetTrustedAssemblies);
    }

    public bool IsAzure(IProject project)
    {
      return m_IsAzureCache.Get(project);
    }

    public Dictionary<string, string> GetBasicServerProperties(IProject project)
    {
      return m_GetBasicServerPropertiesCache.Get(project);
    }

    public Dictionary<string, string> GetBasicServerSettings(IProject project)
    {
      return m_GetBasicServerSettingsCache.Get(project);
    }

    public Dictionary<string, string> GetAdvancedServerSettings(IProject project)
    {
      return m_GetAdvancedServerSettingsCache.Get(project);
    }

    public DatabaseInfo GetDatabaseInfo(IProject project, string databaseName)
    {
      return m_GetDatabaseInfoCache.Get(project, databaseName);
    }

    public string GetTableRowCount(IProject project, string databaseName, string tableName, string ownerName)
    {
      // The arguments keep the underlying signature's order: database, table, then owner.
      return m_GetTableRowCountCache.Get(project, databaseName, tableName, ownerName);
    }

    public TableInfo GetViewTableInformation(IProject project, string databaseName, string fullyQualifiedObjectName)
    {
      return m_GetViewTableInformationCache.Get(project, databaseName, fullyQualifiedObjectName);
    }

    public SQLServerVersion GetVersion(IProject project)
    {
      return m_GetVersionCache.Get(project);
    }

    public IEnumerable<TrustedAssembly> GetTrustedAssemblies(IProject project)
    {
      return m_GetTrustedAssemblies.Get(project);
    }
  }
}
