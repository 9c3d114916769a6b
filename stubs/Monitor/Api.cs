// Stand-in for the vendor's ransomware detection engine: its monitors start and stop and write
// that to the log, but detect nothing; the threat stays where it is set.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AbLog;
using Monitor.Model.DataTransferObjects;
using Monitor.ViewModel;

namespace Monitor
{
    public class Api
    {
        private readonly string _description;

        private Api(string description)
        {
            _description = description;
        }

        public static StatusVo Status { get; } = new StatusVo();

        /// <summary>The file extensions the monitors guard.</summary>
        public static HashSet<string> GuardedExtensions { get; } = new HashSet<string>();

        /// <summary>The ransomware templates the monitors look for.</summary>
        public static List<GuardingTemplate> GuardingTemplate { get; } = new List<GuardingTemplate>();

        public static Api CreateProcessMonitorApi() => new Api("process monitor");

        /// <summary>A honeypot (bait files no user touches) in the folder.</summary>
        public static Api CreateHoneyPot(string name, FolderVo folder) => new Api($"honeypot '{name}' in {folder.Path}");

        public static void RemoveHoneyPot(string path)
        {
            Log.Info($"Monitor: honeypot in {path} removed");
        }

        /// <summary>A monitor of the folder, or null when the folder does not exist.</summary>
        public static Api CreateFolderMonitorApi(FolderVo folder) =>
            Directory.Exists(folder.Path) ? new Api("folder monitor of " + folder.Path) : null;

        public static void ResetThreat()
        {
            Status.Threat = 0;
        }

        public void Start()
        {
            Log.Info($"Monitor: {_description} started");
        }

        public Task<bool> Stop()
        {
            Log.Info($"Monitor: {_description} stopped");
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Watches the processes that touch guarded files.
    /// </summary>
    public class WatcherController
    {
        public Task<bool> Start()
        {
            Log.Info("Monitor: watcher started");
            return Task.FromResult(true);
        }

        public Task<bool> Stop()
        {
            Log.Info("Monitor: watcher stopped");
            return Task.FromResult(true);
        }
    }
}
