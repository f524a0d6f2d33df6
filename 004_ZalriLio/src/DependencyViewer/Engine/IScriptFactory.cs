/*
 * Produces a SQL script string for a wrapped database object.
 */
namespace ZalriLio.DependencyViewer.Engine
{
    public interface IScriptFactory
    {
        string GetSqlScript(IDatabaseObjectWrapper wrapper);
    }
}
