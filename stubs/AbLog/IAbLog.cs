// Stand-in for the vendor's logging library (AbLog): the logger interface its callers use.
using System;

namespace AbLog.Interfaces
{
    /// <summary>
    /// A logger that writes to a log file, which it can release (Unlock) so another process can copy it.
    /// </summary>
    public interface IAbLog
    {
        bool IsUnlocked { get; }
        void Debug(string text);
        void Debug(Exception exception);
        void Info(string text);
        void Error(string text);
        void Error(Exception exception);
        void Lock();
        void Unlock();
    }
}
