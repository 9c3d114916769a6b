// Stand-in for the Windows Task Scheduler: it keeps the tasks it is asked to create and delete,
// and writes each change to the log; nothing is scheduled on this machine.
using System.Collections.Generic;
using AbLog;
using AlbeLix.Models;

namespace AbTaskScheduler
{
    public static class TaskSchedulerHelper
    {
        /// <summary>The tasks, by application and task name, with the command line each starts.</summary>
        public static Dictionary<string, string> Tasks { get; } = new Dictionary<string, string>();

        internal static void CreateTask(AppInformation appInfo, string name, string commandLine)
        {
            Tasks[appInfo.AppName + "\\" + name] = commandLine;
            Log.Info($"Task '{name}' of {appInfo.AppName} created: {commandLine}");
        }

        /// <summary>Deletes the task; with ignoreMissing a missing task is no error.</summary>
        public static void DeleteTask(AppInformation appInfo, string name, bool ignoreMissing)
        {
            if (Tasks.Remove(appInfo.AppName + "\\" + name))
                Log.Info($"Task '{name}' of {appInfo.AppName} deleted");
            else if (!ignoreMissing)
                Log.Error($"Task '{name}' of {appInfo.AppName} does not exist");
        }
    }

    public static class RunAppHelper
    {
        /// <summary>Creates a task that starts the program with its arguments when the user logs on.</summary>
        public static void AtUserLogon(AppInformation appInfo, string name, string description, string path, string arguments)
        {
            TaskSchedulerHelper.CreateTask(appInfo, name, $"at logon: \"{path}\" {arguments} ({description})");
        }
    }
}
