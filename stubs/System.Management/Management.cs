// Stand-in for WMI (System.Management), which Mono does not implement: a Win32_Process query
// answered from this machine's /proc.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    /// <summary>
    /// Runs a "SELECT ... FROM Win32_Process" query: one object per process, with ProcessId,
    /// ExecutablePath (the file /proc/&lt;pid&gt;/exe points at) and CommandLine.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            if (_query.IndexOf("FROM Win32_Process", StringComparison.OrdinalIgnoreCase) < 0)
                throw new ManagementException("Only Win32_Process can be queried here: " + _query);

            var processes = new List<ManagementObject>();
            foreach (var dir in Directory.GetDirectories("/proc"))
            {
                if (!uint.TryParse(Path.GetFileName(dir), out var pid))
                    continue;
                var properties = new Dictionary<string, object>
                {
                    ["ProcessId"] = pid,
                    ["ExecutablePath"] = ReadLink(Path.Combine(dir, "exe")),
                    ["CommandLine"] = ReadCommandLine(Path.Combine(dir, "cmdline"))
                };
                processes.Add(new ManagementObject(properties));
            }
            return new ManagementObjectCollection(processes);
        }

        public void Dispose()
        {
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>The target of a link, or null where it can't be read (another user's process).</summary>
        private static string ReadLink(string path)
        {
            var buffer = new byte[4096];
            var length = readlink(path, buffer, buffer.Length);
            return length < 0 ? null : Encoding.UTF8.GetString(buffer, 0, length);
        }

        private static string ReadCommandLine(string path)
        {
            try
            {
                return File.ReadAllText(path).Replace('\0', ' ').Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator() => _objects.GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        /// <summary>The value of a property; an unknown name throws, as WMI does.</summary>
        public object this[string propertyName] =>
            _properties.TryGetValue(propertyName, out var value) ? value : throw new ManagementException("Not found: " + propertyName);
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
