using System;
using System.Threading;

namespace MagicFileExample
{
    /// <summary>
    /// Prints the description of each file given on the command line.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            foreach (var path in args)
            {
                var description = MagicFile.Api.GetFileInformation(path, new CancellationTokenSource()).Result;
                Console.WriteLine(path + ": " + (description ?? "(null, see AbLog.log)"));
            }
        }
    }
}
