/*
 * Tests BugReportHelper: how an exception's hash, joined stack trace and type are built, and how a
 * report that repeats the one just before is ignored. TracedException supplies fixed trace
 * strings, so nothing has to be thrown. IgnoreBugReport keeps its last report between calls, so
 * the second test depends on the order of its own calls.
 */
using System;
using DradeRia.Helper;
using DradeRia.Model.BugReports;
using Xunit;

namespace Program.Tests
{
    public class DradeRiaTests
    {
        /// <summary>
        /// An exception with a given stack trace, as thrown on a machine of another language.
        /// </summary>
        private class TracedException : Exception
        {
            private readonly string _trace;

            public TracedException(string trace, Exception inner = null) : base("traced", inner)
            {
                _trace = trace;
            }

            /// <summary>
            /// Overriding StackTrace gives a test any trace, including one with a localised leading
            /// word, without throwing.
            /// </summary>
            public override string StackTrace => _trace;
        }

        private static string Hash(Exception exception) => BugReportHelper.GetExceptionInfo(exception).Hash;

        [Fact]
        public void HashNormalisesTheLeadingWordAndCountsInnerTraces()
        {
            // "at" and "bei" hash alike, so one crash gives one hash across machine languages. A
            // different method name still changes the hash.
            Assert.Equal(Hash(new TracedException("   at App.Run() in x.cs")), Hash(new TracedException("   bei App.Run() in x.cs")));
            Assert.NotEqual(Hash(new TracedException("   at App.Run()")), Hash(new TracedException("   at App.Stop()")));

            // Inner traces count toward the hash and are appended to StackTrace after the outer
            // trace, separated by a newline.
            var withInner = new TracedException("   at App.Run()", new TracedException("   at App.Load()"));
            Assert.NotEqual(Hash(new TracedException("   at App.Run()")), Hash(withInner));
            Assert.Equal("   at App.Run()" + Environment.NewLine + "   at App.Load()", BugReportHelper.GetExceptionInfo(withInner).StackTrace);
            // Type is the short class name of the outer exception.
            Assert.Equal(nameof(TracedException), BugReportHelper.GetExceptionInfo(withInner).Type);
        }

        [Fact]
        public void IgnoreBugReportSkipsOnlyABackToBackRepeat()
        {
            // A report is ignored only when the one just before had the same trace. A.First after
            // A.Second is reported again.
            BugReport Report(string trace) => new BugReport(BugReportHelper.GetExceptionInfo(new TracedException(trace)));

            Assert.False(BugReportHelper.IgnoreBugReport(Report("   at A.First()")));
            Assert.True(BugReportHelper.IgnoreBugReport(Report("   at A.First()")));
            Assert.False(BugReportHelper.IgnoreBugReport(Report("   at A.Second()")));
            Assert.False(BugReportHelper.IgnoreBugReport(Report("   at A.First()")));
        }
    }
}
