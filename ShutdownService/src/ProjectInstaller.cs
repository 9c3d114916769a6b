/*
 * Registers the service with Windows when the assembly is installed, through one process installer
 * that runs it under the LocalSystem account and one service installer named after
 * ShutdownService.Name.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace ShutdownService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components = null;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ServiceProcess.ServiceProcessInstaller ShutdownServiceProcessInstaller;
        private System.ServiceProcess.ServiceInstaller ShutdownServiceInstaller;

        /// <summary>
        /// The installer takes its name from ShutdownService.Name, the same constant the service
        /// uses as its ServiceName, so the two names stay in step.
        /// </summary>
        private void InitializeComponent()
        {
            ShutdownServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            ShutdownServiceInstaller = new System.ServiceProcess.ServiceInstaller();

            ShutdownServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            ShutdownServiceProcessInstaller.Password = null;
            ShutdownServiceProcessInstaller.Username = null;

            ShutdownServiceInstaller.ServiceName = ShutdownService.Name;
            
            Installers.AddRange(new Installer[] { ShutdownServiceProcessInstaller, ShutdownServiceInstaller });
        }
    }
}
