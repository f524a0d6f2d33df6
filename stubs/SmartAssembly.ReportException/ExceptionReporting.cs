// Stand-in for SmartAssembly's exception reporting (SmartAssembly.ReportException), which sends
// an exception report to the vendor. Nothing is sent: the exception is only written to the trace.
using System;
using System.Diagnostics;

namespace SmartAssembly.ReportException
{
    public static class ExceptionReporting
    {
        public static void Report(Exception exception)
        {
            Trace.WriteLine("Exception not reported (no reporting service): " + exception);
        }
    }
}
