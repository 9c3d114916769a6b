using System;

namespace DradeRia.Model
{
    /// <summary>
    /// The fingerprint of an exception: its type name, its combined stack trace and that trace's hash.
    /// </summary>
    public class ExceptionInfo
    {
        #region Constructors
        public ExceptionInfo(Exception exception, string hash, string stackTrace)
        {
            Type = exception?.GetType().Name;
            Hash = hash;
            StackTrace = stackTrace;
        }
        #endregion Constructors

        #region Properties
        public string Type { get; }
        public string Hash { get; }
        public string StackTrace { get; }
        #endregion Properties
    }
}
