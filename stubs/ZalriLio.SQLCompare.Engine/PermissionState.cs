// Stand-in for the comparison engine's permission state (ZalriLio.SQLCompare.Engine): how a
// permission stands for a principal; None is 0.

namespace ZalriLio.SQLCompare.Engine
{
    public enum PermissionState
    {
        None = 0,
        Grant,
        GrantWithGrant,
        Deny,
    }
}
