using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace MagicFile
{
    public static class Api
    {
        private const string PathToExe = "/Assets/MagicFile/bin/file.exe";

        private static readonly System.Diagnostics.Process Process;

        /// <summary>
        /// One Process instance serves every call; each call sets its Arguments and runs it under
        /// a lock, so lookups at the same time wait for each other.
        /// </summary>
        static Api()
        {
            Process = new System.Diagnostics.Process();

            var processStartInfo = new System.Diagnostics.ProcessStartInfo
            {
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                FileName = AppDomain.CurrentDomain.BaseDirectory + PathToExe,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };

            Process.StartInfo = processStartInfo;
        }

        /// <summary>
        /// Gets the file information.
        /// The information obtained from the file applications file.exe
        /// </summary>  
        /// <param name="path">full path file</param>  
        /// <param name="cancellationTokenSource">for cancel operation</param>  
        /// <returns>Task<string>description of file or null</returns>  
        public static async Task<string> GetFileInformation(string path, CancellationTokenSource cancellationTokenSource)
        {
            // The token only stops the work if it is cancelled before the task starts. A file.exe
            // run already under way goes on to the end.
            return await Task.Factory.StartNew(() => ExecuteFileExe(path), cancellationTokenSource.Token);
        }

        /// <summary>
        /// Execute the exe file interpreter
        /// </summary>
        /// <remarks>
        /// exe file https://github.com/file/file
        /// </remarks>
        /// <param name="path">full path file</param>  
        /// <returns>string</returns>  
        private static string ExecuteFileExe(string path)
        {
            var error = "";
            try
            {

                string resultStr;
                lock (Process)
                {
                    // The path is quoted so that spaces inside it stay a single argument.
                    Process.StartInfo.Arguments = "\"" + path + "\"";

                    Process.Start();
                    Process.WaitForExit();
                    error = Process.StandardError.ReadToEnd();
                    resultStr = Process.StandardOutput.ReadToEnd();
                }

                var outputParts = resultStr.Split(';');
                if (outputParts.Length < 2)
                {
                    // Split always returns at least one element, so output without a ';' is passed
                    // on whole as the exception message.
                    error = outputParts.Length == 1
                        ? outputParts[0]
                        : "FileMagic Error";

                    throw new Exception(error);
                }

                // Keeps the text after the first ';', drops the one character right after it, then
                // strips control characters U+0000–U+001F, including the trailing newline. For
                // example, "x.txt; ASCII text\r\n" becomes "ASCII text".
                return Regex.Replace(outputParts[1].Substring(1), "[\\u0000-\\u001F]", string.Empty);
            }
            catch (Exception ex)
            {
                // Any failure is logged with the captured stderr and gives null.
                AbLog.Log.Error("MagicFile.Api: GetFileInformation - path: " + path + " error: " + error, ex);
                return null;
            }
        }
    }
}
