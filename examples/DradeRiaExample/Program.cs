using System;
using DradeRiaDefault;

namespace DradeRiaExample
{
    /// <summary>
    /// Reports one exception twice and then a different one; the log shows the first and the third.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            ShowBugReporter report = BugReporter.Show;
            var first = Catch(() => int.Parse("not a number"));
            report(first);
            report(first);
            report(Catch(() => throw new InvalidOperationException("another fault")));
            Console.WriteLine("Reported; see " + AbLog.Log.Logger.Path);
        }

        private static Exception Catch(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
    }
}
