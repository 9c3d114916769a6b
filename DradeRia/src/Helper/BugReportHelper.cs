/*
 * Builds fingerprints for exceptions in bug reports and decides whether a report should be
 * suppressed. GetExceptionInfo joins the stack traces of an exception and its inner chain, then
 * GenerateHashCode normalizes the leading frame keyword and hashes the text to lowercase MD5 hex.
 * IgnoreBugReport compares a report with the previously seen exception, held in static state, and
 * then checks it against a static list of type and stack-trace fragment pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DradeRia.Model;
using DradeRia.Model.BugReports;

namespace DradeRia.Helper
{
    internal class BugReportHelper
    {

        #region Fields

        #region Private Fields
        private const string IgnoreCodekingStacktracePart = "XDMessaging";
        /// <summary>
        /// Holds the exception of the most recent report passed to IgnoreBugReport, so only
        /// consecutive duplicates are caught.
        /// </summary>
        private static ExceptionInfo _lastException;
        /// <summary>
        /// Each pair maps an exception type (Key) to a fragment that must appear in the stack trace
        /// (Value) for the exception to be ignored.
        /// </summary>
        private static readonly List<KeyValuePair<string, string>> GlobalIgnoredExceptionsList = new List<KeyValuePair<string, string>>();
        #endregion Private Fields

        #endregion Fields

        #region Methods

        #region Public Methods
        public static bool IgnoreBugReport(BugReport report, bool killExceptionDuplicates = true)
        {
            if (killExceptionDuplicates)
            {
                if (_lastException != null &&
                    _lastException.StackTrace == report.ExceptionInfo.StackTrace)
                    return true;
            }

            // Updated even when the report is later ignored globally, so the next report is
            // compared against this one.
            _lastException = report.ExceptionInfo;

            return ShouldExceptionBeIgnoredGlobally(report.ExceptionInfo);
        }
        public static bool ShouldExceptionBeIgnoredGlobally(ExceptionInfo ex)
        {
            foreach (var p in GlobalIgnoredExceptionsList)
            {
                // Both the type and the stack trace fragment must match; an exception with an
                // empty stack trace never matches.
                if (ex.Type == p.Key
                    && !string.IsNullOrEmpty(ex.StackTrace)
                    && ex.StackTrace.Contains(p.Value))
                    return true;
            }
            return false;
        }

        #endregion Public Methods

        #region Internal Methods
        internal static ExceptionInfo GetExceptionInfo(Exception exception)
        {
            var stackTrace = exception.StackTrace;
            // Inner traces are appended depth-first, one per line; blank ones are skipped so no
            // empty lines are added.
            var inner = GetStackTrace(exception.InnerException);
            if (!string.IsNullOrWhiteSpace(inner)) stackTrace += Environment.NewLine + inner;
            var hash = GenerateHashCode(stackTrace);
            return new ExceptionInfo(exception, hash, stackTrace);
        }
        #endregion Internal Methods

        #region Private Methods
        /// <summary>
        /// Recurses through the whole InnerException chain and returns an empty string when there
        /// is none.
        /// </summary>
        private static string GetStackTrace(Exception innerException)
        {
            if (innerException == null)
                return "";
            var stackTrace = innerException.StackTrace;
            if (innerException.InnerException != null)
            {
                var inner = GetStackTrace(innerException.InnerException);
                if (!string.IsNullOrWhiteSpace(inner)) stackTrace += Environment.NewLine + inner;
            }
            return stackTrace;
        }
        private static string GenerateHashCode(string stacktrace)
        {
            if (stacktrace == null) return null;
            // Only traces that start with the usual three-space frame indent are normalized.
            if (stacktrace.StartsWith("   "))
                stacktrace = Normalize(stacktrace);
            // MD5 gives 16 bytes, so the result is always 32 lowercase hex characters.
            return GetMD5Hash(stacktrace).ToLower();
        }
        /// <summary>
        /// Takes the first word after the indent and rewrites every indented occurrence to "at", so
        /// "   bei Foo.Bar()" becomes "   at Foo.Bar()" and hashes like the English trace.
        /// </summary>
        private static string Normalize(string stacktrace)
        {
            var processed = stacktrace.Substring(3);
            var first = processed.IndexOf(" ", StringComparison.Ordinal);
            var statement = processed.Substring(0, first);
            if (!string.IsNullOrEmpty(statement) && statement != "at")
            {
                stacktrace = stacktrace.Replace("   " + statement, "   at");
            }
            return stacktrace;
        }
        private static string GetMD5Hash(string value)
        {
                // Use input string to calculate MD5 hash
                using (var md5 = MD5.Create())
                {
                    byte[] inputBytes = Encoding.UTF8.GetBytes(value);
                    byte[] hashBytes = md5.ComputeHash(inputBytes);

                    // Convert the byte array to hexadecimal string
                    StringBuilder sb = new StringBuilder(hashBytes.Length * 2);
                    foreach (byte hashByte in hashBytes)
                    {
                        sb.Append(hashByte.ToString("X2"));
                    }
                    return sb.ToString();
                }
        }
        #endregion Private Methods

        #endregion Methods
    }
}
