using System;
using System.IO;
using System.ServiceProcess;


namespace ShutdownService
{
    public class ShutdownService : ServiceBase
    {
        /// <summary>
        /// Both InitializeComponent methods use this name, so the registered service and the
        /// running service share one name.
        /// </summary>
        public const string Name = "ShutdownService";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Standard Constructor
        /// </summary>
        public ShutdownService()
        {
            InitializeComponent();
        }


        /// <summary>
        /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
        /// </summary>
        /// <param name="args">Data passed by the start command.</param>
        protected override void OnStart(string[] args)
        {
            // The path is empty when no installation path was found, or null when the lookup
            // threw. It is passed on unchanged either way.
            AbSystem.Api.ShutdownToSafemode(GetStartupPath("82"));
            // Stop is requested as soon as the safe-mode request returns, so the service does not
            // stay running. OnStop has nothing to release.
            Stop();
        }

        /// <summary>
        /// Builds the full path of the launcher executable from the installation path of the given application.
        /// </summary>
        /// <param name="appId"></param>
        /// <returns>The full path, an empty string if no installation path was found, or null on error</returns>
        private static string GetStartupPath(string appId)
        {
            // Any exception from the launcher lookup becomes a null result, so the lookup never
            // makes OnStart throw.
            try
            {
                var result = "";
                var path = NordaZa.Api.GetInstallationPath(NordaZa.Api.GenerateIdFromAppId(appId));
                // A blank or whitespace-only path leaves the result empty instead of being
                // combined with the file name.
                if (!string.IsNullOrWhiteSpace(path))
                {
                    result = Path.Combine(path, "NordaZa.exe");
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
        /// </summary>
        protected override void OnStop()
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = Name;
        }
        #endregion
    }

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new ShutdownService() });
        }
    }
}
