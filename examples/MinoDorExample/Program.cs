using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AbLog;
using AlbeLix.Helper;
using AlbeLix.Models;
using GarmeTo;
using MinoDor.Helper;
using MinoDor.Model;

namespace MinoDorExample
{
    /// <summary>
    /// Joins an application to MinoDor: registers the default API event handlers and exception
    /// handler, has the API client read the response at the address given, then writes the
    /// system-information zip. Usage: MinoDorExample.exe responseAddress
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var appInfo = new AppInformation { CompanyName = "Obrotia", AppName = "MinoDorExample", Version = "1.0" };
            var logger = new FileLogger(Path.Combine(ApplicationHelper.GetApplicationLocalAppDataPath(appInfo), "MinoDorExample.log"));
            Console.WriteLine("Log: " + logger.Path);

            DefaultHandlers.RegisterExceptionHandler(DradeRiaDefault.BugReporter.Show, logger);
            var client = new GarmeToClient(appInfo.AppName, logger);
            DefaultHandlers.RegisterApiEventHandlers(client);
            client.ReadResponse(args[0]);

            // An update is downloaded in the background.
            Thread.Sleep(3000);

            var zip = Path.GetFullPath("SystemInformation.zip");
            var written = SystemInfoHelper.WriteSysInfoToFile(zip, appInfo, logger, new List<string>()).Result;
            Console.WriteLine("System information " + (written ? "written to " + zip : "not written"));
        }
    }
}
