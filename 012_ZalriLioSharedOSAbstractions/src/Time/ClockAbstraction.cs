/*
 * Clock abstraction whose system implementation returns the current local and UTC time as
 * DateTimeOffset, so callers can substitute another IClock.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.Shared.OSAbstractions.Time
{
    public interface IClock
    {
        DateTimeOffset GetLocalTime();
        DateTimeOffset GetUtcTime();
    }

    [ExcludeFromCodeCoverage]
	public class SystemClock : IClock
	{
		public DateTimeOffset GetLocalTime() { return DateTimeOffset.Now; }
		public DateTimeOffset GetUtcTime() { return DateTimeOffset.UtcNow; }
	}
}
