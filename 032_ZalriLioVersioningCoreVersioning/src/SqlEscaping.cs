/*
 * Doubles ] for names inside [ ] and ' for text inside ' '. IdentifierInLiteral applies both, so
 * a]b'c becomes a]]b''c. Null stays null.
 */
namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal static class SqlEscaping
    {
        public static string Identifier(string name)
        {
            return name?.Replace("]", "]]");
        }

        public static string Literal(string value)
        {
            return value?.Replace("'", "''");
        }

        public static string IdentifierInLiteral(string name)
        {
            return Literal(Identifier(name));
        }
    }
}
