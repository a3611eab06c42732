/*
 * Requests are served one at a time by a background loop that runs until the listener closes. Each
 * request body is read to the end and logged before its reply is written, so an awaited client
 * call's request is always in Requests when the call returns. Queued replies go out in FIFO order,
 * one per request, whatever the path.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace NORVITRO.Services.Tests
{
    /// <summary>
    /// The backend for the tests: an HTTP listener on 127.0.0.1 that records each request and
    /// answers with the replies queued (200 "{}" once the queue is empty).
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        public class Request
        {
            /// <summary>
            /// Authorization is copied out separately; Headers keeps every header as received.
            /// </summary>
            public string Method, Path, Body, Authorization;
            public System.Collections.Specialized.NameValueCollection Headers;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentQueue<Tuple<int, string>> _replies = new ConcurrentQueue<Tuple<int, string>>();
        /// <summary>
        /// Public so tests can read requests in the order they arrived.
        /// </summary>
        public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
        public string Url { get; }

        public TestServer()
        {
            // The URL ends in "/" because HttpListener prefixes must, and callers append their
            // paths to it.
            Url = $"http://127.0.0.1:{FreePort()}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        public static int FreePort()
        {
            // Port 0 makes the OS choose a free loopback port. It is read back, and the socket is
            // stopped so HttpListener can bind it.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        /// <summary>
        /// Returns the server so replies can be chained, as in .Reply(200, ...).Reply(404, ...).
        /// </summary>
        public TestServer Reply(int status, string body)
        {
            _replies.Enqueue(Tuple.Create(status, body));
            return this;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once the listener is closed, and returning here ends the
                // loop.
                try { context = await _listener.GetContextAsync(); }
                catch { return; }
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    Requests.Enqueue(new Request
                    {
                        Method = context.Request.HttpMethod,
                        Path = context.Request.Url.PathAndQuery,
                        Body = reader.ReadToEnd(),
                        Authorization = context.Request.Headers["Authorization"],
                        Headers = new System.Collections.Specialized.NameValueCollection(context.Request.Headers)
                    });
                }
                // With the queue empty, every further request gets 200 "{}".
                var reply = _replies.TryDequeue(out var next) ? next : Tuple.Create(200, "{}");
                var bytes = Encoding.UTF8.GetBytes(reply.Item2);
                context.Response.StatusCode = reply.Item1;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing sends the response, so the client's await completes.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContextAsync throw, which ends Serve.
            _listener.Close();
        }
    }
}
