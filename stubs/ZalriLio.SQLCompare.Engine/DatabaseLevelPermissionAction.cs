// Stand-in for the comparison engine's DatabaseLevelPermissionAction (ZalriLio.SQLCompare.Engine):
// the database-level permissions, one static property each.

namespace ZalriLio.SQLCompare.Engine
{
    public sealed class DatabaseLevelPermissionAction
    {
        private DatabaseLevelPermissionAction(string actionString)
        {
            ActionString = actionString;
        }

        public string ActionString { get; }

        public static DatabaseLevelPermissionAction None { get; } = new DatabaseLevelPermissionAction("");
        public static DatabaseLevelPermissionAction Connect { get; } = new DatabaseLevelPermissionAction("CONNECT");
        public static DatabaseLevelPermissionAction CreateTable { get; } = new DatabaseLevelPermissionAction("CREATE TABLE");
        public static DatabaseLevelPermissionAction CreateView { get; } = new DatabaseLevelPermissionAction("CREATE VIEW");
        public static DatabaseLevelPermissionAction CreateProcedure { get; } = new DatabaseLevelPermissionAction("CREATE PROCEDURE");
        public static DatabaseLevelPermissionAction CreateFunction { get; } = new DatabaseLevelPermissionAction("CREATE FUNCTION");
        public static DatabaseLevelPermissionAction CreateSchema { get; } = new DatabaseLevelPermissionAction("CREATE SCHEMA");
        public static DatabaseLevelPermissionAction Control { get; } = new DatabaseLevelPermissionAction("CONTROL");
        public static DatabaseLevelPermissionAction ViewDefinition { get; } = new DatabaseLevelPermissionAction("VIEW DEFINITION");

        public override string ToString()
        {
            return ActionString;
        }
    }
}
