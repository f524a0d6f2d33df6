/*
 * Contract for building a project, given by its path, into the supplied database.
 */
using ZalriLio.DLMAutomation.Compare.SchemaValidation;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    internal interface IZalrilioDatabaseProjectBuilder
    {
        void Build (ZalrilioDatabaseProjectPath zalrilioDatabaseProject, IDatabase database);
    }
}
