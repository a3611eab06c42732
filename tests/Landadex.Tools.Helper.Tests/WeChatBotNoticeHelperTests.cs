/*
 * Tests the bot notice helper. Initialization builds a static HttpClient whose base address
 * carries the key as its query, and the test reads that private field to check it. It then
 * replaces the client with one aimed at a local HttpListener. That lets it check the method,
 * query, content type and exact JSON body of a text message, and that a 200 reply gives true while
 * a 500 reply gives false.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Landadex.Tools.Helper;
using Xunit;

namespace Landadex.Tools.Helper.Tests
{
    public class WeChatBotNoticeHelperTests
    {
        [Fact]
        public async Task PostsTheTextMessageAsJsonToTheBotAddress()
        {
            WeChatBotNoticeHelper.Initialization("bot-key");
            var field = typeof(WeChatBotNoticeHelper).GetField("httpClient", BindingFlags.NonPublic | BindingFlags.Static);
            // Uri.Query keeps its leading '?', which is trimmed before comparing.
            Assert.Equal("key=bot-key", ((HttpClient)field.GetValue(null)).BaseAddress.Query.TrimStart('?'));

            // The webhook host is outside: the test points the helper's client at a listener here.
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // Same path and key as the original address, but on the local listener's port.
                field.SetValue(null, new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/send?key=bot-key") });

                // Not awaited yet: the send can only finish after the listener takes the request
                // and replies, so awaiting it here would never return.
                var sending = WeChatBotNoticeHelper.SendTextMessageAsync("class error");
                var context = await listener.GetContextAsync();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                Assert.Equal("POST", context.Request.HttpMethod);
                Assert.Equal("bot-key", context.Request.QueryString["key"]);
                Assert.StartsWith("application/json", context.Request.ContentType);
                // The body must match exactly: compact JSON with msgtype before text.
                Assert.Equal("{\"msgtype\":\"text\",\"text\":{\"content\":\"class error\"}}", body);
                context.Response.StatusCode = 200;
                context.Response.Close();
                // Closing the response sends the 200, which lets the pending send finish.
                Assert.True(await sending);

                sending = WeChatBotNoticeHelper.SendTextMessageAsync("x");
                context = await listener.GetContextAsync();
                context.Response.StatusCode = 500;
                context.Response.Close();
                // A non-success status gives false instead of an exception.
                Assert.False(await sending);
            }
        }

        /// <summary>
        /// Same helper as TestProgram.FreePort: the OS picks a free loopback port, which is
        /// released for the caller to bind.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
