// Stand-in for the vendor's logging library (AbLog): the static log of a program.
using System;

namespace AbLog
{
    /// <summary>
    /// Writes through one FileLogger, by default to AbLog.log in the program's folder.
    /// </summary>
    public static class Log
    {
        public static FileLogger Logger { get; set; } =
            new FileLogger(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AbLog.log"));

        public static void Debug(string text, Exception exception = null) => Logger.Write("DEBUG", Join(text, exception));
        public static void Info(string text, Exception exception = null) => Logger.Write("INFO", Join(text, exception));
        public static void Warn(string text, Exception exception = null) => Logger.Write("WARN", Join(text, exception));
        public static void Error(string text, Exception exception = null) => Logger.Write("ERROR", Join(text, exception));

        private static string Join(string text, Exception exception) =>
            exception == null ? text : text + " " + exception;
    }
}
