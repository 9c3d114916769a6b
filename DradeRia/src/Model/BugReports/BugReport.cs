namespace DradeRia.Model.BugReports
{
    /// <summary>
    /// A bug report of one exception.
    /// </summary>
    public class BugReport
    {
        #region Constructors
        public BugReport(ExceptionInfo exceptionInfo)
        {
            ExceptionInfo = exceptionInfo;
        }
        #endregion Constructors

        #region Properties
        public ExceptionInfo ExceptionInfo { get; }
        #endregion Properties
    }
}
