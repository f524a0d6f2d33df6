/*
 * Holds the id, message and report flag shared by all error descriptors, fixed at construction.
 */
using System;

namespace ZalriLio.DLMAutomation.Shared.Errors
{
    [Serializable]
    public abstract class ErrorBase
    {
        public readonly string ErrorId;

        public readonly string ErrorMessage;

        private readonly bool _shouldBeReported;

        protected ErrorBase(string errorId, string errorMessage, bool shouldBeReported)
        {
            Guard.ArgumentNotNull(errorId, "errorId");
            Guard.ArgumentNotNull(errorMessage, "errorMessage");

            ErrorId = errorId;
            // Messages are written with \r\n. Where Environment.NewLine differs, such as \n, each
            // \r\n is replaced so the text uses the platform newline.
            ErrorMessage = Environment.NewLine == "\r\n" ? errorMessage : errorMessage.Replace("\r\n", Environment.NewLine);
            _shouldBeReported = shouldBeReported;
        }

        public bool ShouldBeReported
        {
            get { return _shouldBeReported; }
        }
    }
}
