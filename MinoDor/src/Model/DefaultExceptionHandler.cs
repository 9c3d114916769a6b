/*
 * Funnels unhandled exceptions from several sources into one ShowBugReporter delegate supplied at
 * construction, while first-chance exceptions are only logged. The public handler methods match
 * the signatures of the dispatcher, AppDomain, thread-exception and TaskScheduler events, so a
 * caller subscribes them directly. Every path except the first-chance one ends in the same
 * delegate call, so the bug reporter never depends on where the exception came from. The logger is
 * optional, and every use of it goes through a null-conditional call.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DradeRia.Interfaces;
using DradeRiaDefault;
using AbLog.Interfaces;

namespace MinoDor.Model
{
    /// <summary>
    /// The default exception handler => will create just the standard bug reporter
    /// </summary>
    internal class DefaultExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// Receives every reported exception. The constructor throws when it is null, so any
        /// instance that exists holds a delegate.
        /// </summary>
        private readonly ShowBugReporter _action;

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        public IAbLog Logger { get; set; }

        /// <summary>
        /// Constructor which will take the function action to open the bug reporter
        /// </summary>
        /// <param name="action"></param>
        /// <param name="logger"></param>
        public DefaultExceptionHandler(ShowBugReporter action, IAbLog logger = null)
        {
            _action = action;
            Logger = logger;
            // A missing delegate makes construction fail with ArgumentNullException. A missing
            // logger is accepted and only disables first-chance logging.
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action), "No ShowBugReporter delegate provided");
            }
        }

        /// <summary>
        /// Handles the UnhandledException event of the Dispatcher object.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DispatcherUnhandledExceptionEventArgs"/> instance containing the event data.</param>
        public void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops the dispatcher from running its default
            // termination. The reporter then runs on the dispatcher thread that raised the event.
            e.Handled = true;
            _action(e.Exception);
        }
        /// <summary>
        /// Handles the UnhandledException event of the CurrentDomain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="UnhandledExceptionEventArgs"/> instance containing the event data.</param>
        public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            // This event can be raised on any thread. Invoke runs the reporter synchronously on
            // the application's dispatcher thread and blocks this thread until it returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _action(ex);
            });
        }
        public void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            // First-chance notifications arrive for every thrown exception, including ones that
            // are later caught. They are therefore only written at debug level and never reach the
            // bug reporter.
            Logger?.Debug(e.Exception);
        }
        /// <summary>
        /// Application_s the thread exception.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ThreadExceptionEventArgs"/> instance containing the event data.</param>
        public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            _action(e.Exception);
        }
        /// <summary>
        /// Handles the UnobservedTaskException event of the TaskScheduler control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="UnobservedTaskExceptionEventArgs"/> instance containing the event data.</param>
        public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // SetObserved marks the task's exception as observed. Handle then passes each inner
            // exception of the AggregateException to the reporter one at a time, and returning
            // true for each means none is rethrown. For example, a task that faulted with two
            // exceptions opens the reporter twice.
            e.SetObserved();
            e.Exception.Handle(ex =>
            {
                _action(ex);
                return true;
            });
        }
    }
}
