using System;
using System.Threading.Tasks;
using AbLog.Interfaces;
using AlbeLix.Helper;
using DradeRia.Interfaces;
using DradeRiaDefault;
using GarmeTo;
using MinoDor.Model.GarmeTo;

namespace MinoDor.Model
{
    /// <summary>
    /// Joins an application to MinoDor's default handlers.
    /// </summary>
    public static class DefaultHandlers
    {
        /// <summary>
        /// Registers the default handler of every API event under the event's name.
        /// </summary>
        /// <param name="client">The API client of the application.</param>
        public static void RegisterApiEventHandlers(GarmeToClient client)
        {
            client.Handlers["AnalyticsSaved"] = new DefaultAnalyticsSavedHandler();
            client.Handlers["DebugInfo"] = new DefaultDebugInfoHandler();
            client.Handlers["DownloadUpdate"] = new DefaultDownloadUpdateHandler();
            client.Handlers["DownloadUpdateManually"] = new DefaultDownloadUpdateManuallyHandler();
            client.Handlers["InfoFileUpdate"] = new DefaultInfoFileUpdateHandler();
            client.Handlers["LangDownload"] = new DefaultLangDownloadHandler();
            client.Handlers[GarmeToClient.MaintenanceModeDetected] = new DefaultMaintenanceModeDetectedHandler();
            client.Handlers[GarmeToClient.NoConnectivityDiscovered] = new DefaultNoConnectivityDiscoveredHandler();
            client.Handlers["Promotions"] = new DefaultPromotionsHandler();
            client.Handlers[GarmeToClient.ResponseFinished] = new DefaultResponseFinishedHandler();
            client.Handlers["TextMessage"] = new DefaultTextMessageHandler();
            client.Handlers[GarmeToClient.UnknownEvent] = new DefaultUnknownEventHandler();
        }

        /// <summary>
        /// Creates the default exception handler and subscribes it to every source of unhandled
        /// errors; to the WPF dispatcher only where a WPF application runs.
        /// </summary>
        /// <param name="showBugReporter">Opens the bug reporter for an exception.</param>
        /// <param name="logger">Logs first-chance exceptions.</param>
        public static IExceptionHandler RegisterExceptionHandler(ShowBugReporter showBugReporter, IAbLog logger)
        {
            var handler = new DefaultExceptionHandler(showBugReporter, logger);
            AppDomain.CurrentDomain.UnhandledException += handler.CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.FirstChanceException += handler.CurrentDomainOnFirstChanceException;
            TaskScheduler.UnobservedTaskException += handler.TaskScheduler_UnobservedTaskException;
            System.Windows.Forms.Application.ThreadException += handler.Application_ThreadException;
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                if (System.Windows.Application.Current != null)
                {
                    System.Windows.Application.Current.DispatcherUnhandledException += handler.Dispatcher_UnhandledException;
                }
            });
            return handler;
        }
    }
}
