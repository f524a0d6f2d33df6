// Stand-in for the comparison engine's Options (ZalriLio.SQLCompare.Engine): a set of comparison
// options. Only case sensitivity changes what the stand-in does.

using System;

namespace ZalriLio.SQLCompare.Engine
{
    [Flags]
    public enum Options : long
    {
        None = 0,
        IgnoreFileGroups = 1,
        IgnoreFillFactor = 2,
        CaseSensitiveObjectDefinition = 4,
        IgnorePermissions = 8,
        IgnoreWhiteSpace = 16,
        Default = IgnoreFillFactor | IgnoreWhiteSpace,
    }

    public static class OptionsExtensions
    {
        public static Options Plus(this Options options, Options added)
        {
            return options | added;
        }

        public static Options Except(this Options options, Options removed)
        {
            return options & ~removed;
        }
    }
}
