/*
 * Declares handlers for the WPF dispatcher, AppDomain, thread-exception, unobserved-task and
 * first-chance exception events, so that one implementation can be subscribed to all of these
 * error sources.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DradeRia.Interfaces
{
    public interface IExceptionHandler
    {
        #region Methods

        #region Public Methods
        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e);
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e);
        void Application_ThreadException(object sender, ThreadExceptionEventArgs e);
        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e);
        /// <summary>
        /// First-chance notifications fire for every thrown exception, including ones that are
        /// later caught.
        /// </summary>
        void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e);
        #endregion Public Methods

        #endregion Methods
    }
}
