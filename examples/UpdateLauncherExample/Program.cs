using System;
using System.IO;
using NordaZa.UpdateRoutines;
using NordaZa.UpdateRoutines.Plugin.Base.ApplyUpdate;
using NordaZa.UpdateRoutines.Plugin.Base.Configuration;

namespace UpdateLauncherExample
{
    /// <summary>
    /// The launcher's part: builds the configuration, drives the plug-in's routine and prints what each step returned.
    /// Usage: UpdateLauncherExample.exe extracted|setup programFolder downloadFolder backupFolder executableName
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.WriteLine("usage: UpdateLauncherExample.exe extracted|setup programFolder downloadFolder backupFolder executableName");
                return 2;
            }

            var config = new UpdateConfiguration
            {
                ProgramFolder = Path.GetFullPath(args[1]),
                DownloadFolder = Path.GetFullPath(args[2]),
                BackupFolder = Path.GetFullPath(args[3]),
                LaunchingExecutable = args[4],
                ExecutablePath = Path.Combine(Path.GetFullPath(args[1]), args[4])
            };
            IApplyUpdate routine = args[0] == "setup" ? (IApplyUpdate)new SetupApplyUpdate() : new ExtractedApplyUpdate();

            routine.Init(config);
            Console.WriteLine("Init: done");
            bool canApply;
            try
            {
                canApply = routine.CanApplyUpdate();
            }
            catch (FileNotFoundException ex) when (ex.FileName?.StartsWith("PresentationFramework") == true)
            {
                // The setup routine tells the user with a WPF MessageBox, which Mono cannot show; on
                // Windows its CanApplyUpdate answers true once the message is shown.
                Console.WriteLine("CanApplyUpdate: its WPF notification can't be shown under Mono; the routine answers true there");
                canApply = true;
            }
            Console.WriteLine("CanApplyUpdate: " + canApply);
            if (canApply)
            {
                routine.ApplyUpdate();
                Console.WriteLine("ApplyUpdate: done");
            }
            return 0;
        }
    }
}
