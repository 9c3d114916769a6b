// Stand-in for the vendor's default bug-report window and upload: it shows no window and uploads
// nothing, it writes the report to the log.
using System;
using AbLog;
using DradeRia.Helper;
using DradeRia.Model.BugReports;

namespace DradeRiaDefault
{
    /// <summary>
    /// Opens the bug reporter for one exception.
    /// </summary>
    public delegate void ShowBugReporter(Exception exception);

    public static class BugReporter
    {
        /// <summary>
        /// A ShowBugReporter that logs the report (type, hash, stack trace) unless IgnoreBugReport skips it.
        /// </summary>
        public static void Show(Exception exception)
        {
            var report = new BugReport(BugReportHelper.GetExceptionInfo(exception));
            if (BugReportHelper.IgnoreBugReport(report))
                return;
            var info = report.ExceptionInfo;
            Log.Error($"Bug report: {info.Type} ({exception.Message}) hash {info.Hash}{Environment.NewLine}{info.StackTrace}");
        }
    }
}
