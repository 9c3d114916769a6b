/*
 * Tests the shutdown Windows service. Starting it should log which program to start after a
 * safe-mode reboot, taken from the registry installation path of app 82, or an empty path when
 * that key is absent. The installer must run the service as LocalSystem under the name
 * ShutdownService. The registry value is set under the current user and removed in finally.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;
using Xunit;

namespace Program.Tests
{
    public class ShutdownServiceTests
    {
        private static string Start()
        {
            var mark = TestLog.Mark();
            using (var service = new ShutdownService.ShutdownService())
            {
                // OnStart is protected, so reflection calls it with an empty argument array, as
                // the service controller would. The service is disposed right after.
                typeof(ShutdownService.ShutdownService)
                    .GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(service, new object[] { new string[0] });
            }
            return TestLog.Since(mark);
        }

        [Fact]
        public void StartAsksForSafeModeRebootWithTheLauncherOfApp82()
        {
            // The key is AppsKey plus the id generated from "82". The cleanup below assumes this
            // resolves to the App82 key under the current user.
            var key = NordaZa.Api.AppsKey + "\\" + NordaZa.Api.GenerateIdFromAppId("82");
            // The space in the path checks that the full path is logged.
            var installed = Path.Combine(Path.GetTempPath(), "nordaza install");
            Registry.SetValue(key, "InstallationPath", installed);
            try
            {
                Assert.Contains("program to start after it: '" + Path.Combine(installed, "NordaZa.exe") + "'", Start());
            }
            finally
            {
                // Deleting the key lets the second start run without an installation path.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\NordaZa\Apps\App82");
            }

            // Without the key, the start still succeeds and logs an empty program path.
            Assert.Contains("program to start after it: ''", Start());
        }

        [Fact]
        public void InstallerInstallsTheServiceUnderLocalSystem()
        {
            // Reads the installer's settings from its Installers collection without installing
            // anything.
            var installers = new ShutdownService.ProjectInstaller().Installers;
            Assert.Equal(ServiceAccount.LocalSystem, installers.OfType<ServiceProcessInstaller>().Single().Account);
            Assert.Equal("ShutdownService", installers.OfType<ServiceInstaller>().Single().ServiceName);
        }
    }
}
