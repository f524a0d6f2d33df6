/*
 * Splits databases into system and user collections; GetDatabaseCollection in the stream API takes
 * this value.
 */
namespace ZalriLio.SQLDoc.Engine.Project
{
    public enum DatabaseCollection
    {
        System,
        User
    }
}
