/*
 * Sealed error descriptors with zero to four type parameters. The parameters are never used inside
 * the classes. They only set how many typed message arguments, and of which types, the generic
 * TerminatingException.New overloads take for that error. Each constructor passes its values
 * straight to ErrorBase.
 */
using System;

namespace ZalriLio.DLMAutomation.Shared.Errors
{
    [Serializable]
    public sealed class Error : ErrorBase
    {
        public Error(string errorId, string errorMessage, bool shouldBeReported)
            : base(errorId, errorMessage, shouldBeReported)
        {

        }
    }

    [Serializable]
    public sealed class Error<T> : ErrorBase
    {
        public Error(string errorId, string errorMessage, bool shouldBeReported)
            : base(errorId, errorMessage, shouldBeReported)
        {

        }
    }

    [Serializable]
    public sealed class Error<T1, T2> : ErrorBase
    {
        public Error(string errorId, string errorMessage, bool shouldBeReported)
            : base(errorId, errorMessage, shouldBeReported)
        {

        }
    }

    [Serializable]
    public sealed class Error<T1, T2, T3> : ErrorBase
    {
        public Error(string errorId, string errorMessage, bool shouldBeReported)
            : base(errorId, errorMessage, shouldBeReported)
        {

        }
    }

    /// <summary>
    /// Four arguments is the widest form, matched by the four-argument generic New overload.
    /// </summary>
    [Serializable]
    public sealed class Error<T1, T2, T3, T4> : ErrorBase
    {
        public Error(string errorId, string errorMessage, bool shouldBeReported)
            : base(errorId, errorMessage, shouldBeReported)
        {

        }
    }
}
