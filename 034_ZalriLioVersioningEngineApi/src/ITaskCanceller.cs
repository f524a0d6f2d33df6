/*
 * Pairs a Cancel method with a Cancelled event that listeners can subscribe to.
 */
using System;

namespace ZalriLio.Versioning.Engine.Api
{
    public interface ITaskCanceller
    {
        event EventHandler<EventArgs> Cancelled;

        void Cancel();
    }
}
