// Stand-in for the vendor's logging library (AbLog): writes each entry as a line of a log file.
using System;
using System.IO;
using AbLog.Interfaces;

namespace AbLog
{
    /// <summary>
    /// Writes lines "time LEVEL text" to a file. While locked it holds the file open; unlocked it
    /// opens the file for each line only, so another process can copy it.
    /// </summary>
    public class FileLogger : IAbLog
    {
        private readonly object _sync = new object();
        private StreamWriter _writer;

        public FileLogger(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public bool IsUnlocked { get; private set; }

        public void Debug(string text) => Write("DEBUG", text);
        public void Debug(Exception exception) => Write("DEBUG", exception?.ToString());
        public void Info(string text) => Write("INFO", text);
        public void Error(string text) => Write("ERROR", text);
        public void Error(Exception exception) => Write("ERROR", exception?.ToString());

        public void Lock()
        {
            lock (_sync)
                IsUnlocked = false;
        }

        public void Unlock()
        {
            lock (_sync)
            {
                _writer?.Dispose();
                _writer = null;
                IsUnlocked = true;
            }
        }

        public void Write(string level, string text)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {text}";
            lock (_sync)
            {
                if (IsUnlocked)
                {
                    File.AppendAllText(Path, line + Environment.NewLine);
                    return;
                }
                if (_writer == null)
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
                    _writer = new StreamWriter(new FileStream(Path, FileMode.Append, FileAccess.Write, FileShare.Read)) { AutoFlush = true };
                }
                _writer.WriteLine(line);
            }
        }
    }
}
