/*
 * Contract for producing a project's patch script and report contents for one target database.
 */
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.DLMAutomation.ReadyRoll.Patch
{
    public interface IPatchTaskExecutor
    {
        PatchTaskOutput Execute(IDatabaseProject readyRollDatabaseProject, PatchTaskExecutorParameters patchTaskExecutorParameters);
    }
}
