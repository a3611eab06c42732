/*
 * An accept thread hands each HTTP request to its own long-running task. Handle answers a
 * negotiate by making a new connection id with its own message queue and marking it latest. It
 * answers the handshake POST by queueing the empty handshake reply, and answers each later GET
 * with the next queued message. Send puts an invocation on the latest connection's queue, so the
 * client receives it on its next poll.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DolphinClass.Velsatec.WinForm.Tests
{
    /// <summary>
    /// A SignalR hub on 127.0.0.1 speaking the JSON protocol over long polling, the one transport it
    /// offers: it completes each connection's handshake and sends the invocations a test asks for.
    /// </summary>
    internal sealed class HubServer
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Messages waiting for each connection id's next poll; every message ends with the 0x1E
        /// record separator that the SignalR JSON protocol uses between messages.
        /// </summary>
        private readonly ConcurrentDictionary<string, BlockingCollection<string>> outgoing = new ConcurrentDictionary<string, BlockingCollection<string>>();

        /// <summary>
        /// Holds the ids whose first GET has already been answered; TryAdd succeeds only once per
        /// id, so that first GET returns at once with an empty body.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> polled = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Overwritten by each negotiate, so Send always targets the client that connected last.
        /// </summary>
        private string latest;

        public HubServer()
        {
            Url = $"http://127.0.0.1:{TestProgram.FreePort()}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    // A task per request keeps the accept loop free while a poll waits up to 20
                    // seconds for a message.
                    Task.Factory.StartNew(() => Handle(context), TaskCreationOptions.LongRunning);
                }
            }) { IsBackground = true }.Start();
        }

        public string Url { get; }

        /// <summary>Sends an invocation to the latest connection.</summary>
        public void Send(string target, string argumentsJson)
        {
            // A negotiate must have happened first, because the queue is looked up by latest.
            outgoing[latest].Add($"{{\"type\":1,\"target\":\"{target}\",\"arguments\":{argumentsJson}}}\u001e");
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var id = request.QueryString["id"];
            var reply = string.Empty;
            if (request.Url.AbsolutePath.EndsWith("/negotiate"))
            {
                id = Guid.NewGuid().ToString("N");
                outgoing[id] = new BlockingCollection<string>();
                latest = id;
                // Only long polling is offered, and the token equals the id, so the client's later
                // requests carry this id in the id query parameter.
                reply = $"{{\"negotiateVersion\":1,\"connectionId\":\"{id}\",\"connectionToken\":\"{id}\",\"availableTransports\":[{{\"transport\":\"LongPolling\",\"transferFormats\":[\"Text\",\"Binary\"]}}]}}";
            }
            else if (request.HttpMethod == "POST")
            {
                string body;
                using (var reader = new StreamReader(request.InputStream))
                    body = reader.ReadToEnd();
                // The handshake POST names the JSON protocol and is answered on the next poll with
                // an empty object. Other POSTs, such as client invocations, get an empty 200 and
                // are dropped.
                if (body.Contains("\"protocol\":\"json\""))
                    outgoing[id].Add("{}\u001e");
            }
            else if (request.HttpMethod == "GET" && !polled.TryAdd(id, true))
            {
                // Later polls wait for a message; the first one only opens the connection.
                outgoing[id].TryTake(out reply, TimeSpan.FromSeconds(20));
                // TryTake leaves reply null when 20 seconds pass with no message; the poll then
                // gets an empty body.
                reply = reply ?? string.Empty;
            }
            var bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = 200;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
