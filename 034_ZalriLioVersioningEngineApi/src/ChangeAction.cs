/*
 * Lists the actions a change can take against a project, each tagged with a display text through
 * its Description attribute.
 */
using System.ComponentModel;

namespace ZalriLio.Versioning.Engine.Api
{
    public enum ChangeAction
    {
        [Description ("Add to Project")]
        AddToProject,
        [Description ("Modify in Project")]
        ModifyInProject,
        [Description ("Delete from Project")]
        DeleteFromProject,
        [Description ("None")]
        None
    }
}
