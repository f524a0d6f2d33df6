/*
 * The three levels an option can apply at: the project, a database collection or a single
 * database.
 */
namespace ZalriLio.SQLDoc.Engine.Project
{
    public enum OptionLevel
    {
        Project,
        DatabaseCollection,
        Database
    }
}
