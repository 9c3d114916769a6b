/*
 * Minimal HTTP server for the download tests. It takes a free loopback port, answers requests from
 * a background task using a fixed map of paths to bodies, and stops when disposed. Tests read Url
 * and append a file name to it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Program.Tests
{
    /// <summary>
    /// Serves the given files on 127.0.0.1 (404 for any other path) until disposed.
    /// </summary>
    internal sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LoopbackServer(IDictionary<string, byte[]> files)
        {
            // Port 0 makes the system choose a free port. The probe is stopped at once so that
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // GetContext blocks until a request arrives. Dispose closes the listener,
                        // which makes it throw, and the task then ends quietly.
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Keys are absolute paths with a leading slash, such as "/update.zip". Query
                    // strings are not part of AbsolutePath.
                    if (files.TryGetValue(context.Request.Url.AbsolutePath, out var body))
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    else
                        context.Response.StatusCode = 404;
                    // Closing the response sends it. Requests are served one at a time on this
                    // single task.
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public void Dispose() => _listener.Close();
    }
}
