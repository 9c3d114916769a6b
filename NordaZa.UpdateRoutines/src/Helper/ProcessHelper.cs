/*
 * Lists every process through the WMI Win32_Process class and reports whether any has an
 * executable path equal, by case-sensitive string comparison, to the given path.
 */
using System;
using System.Linq;
using System.Management;

namespace NordaZa.UpdateRoutines.Helper {
    public class ProcessHelper {
        public static bool ExistsProcessByFilePath(string filePath) {
            using (var searcher = new ManagementObjectSearcher("SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process")) {
                using (var objects = searcher.Get()) {
                    return objects.Cast<ManagementObject>().Any(p => {
                        try {
                            // A null ExecutablePath never equals a non-null filePath, and
                            // processes whose path read throws count as no match.
                            return (string)p["ExecutablePath"] == filePath;
                        }
                        catch (Exception) {
                            return false;
                        }
                    });
                }
            }
        }
    }
}
