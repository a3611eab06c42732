/*
 * Posts text messages to a bot webhook; Initialization must run first, since SendTextMessageAsync
 * uses the shared client it builds.
 */
namespace Landadex.Tools.Helper
{
    using System.Net.Http;
    using System.Net.Http.Json;
    using System.Threading.Tasks;

    public static class WeChatBotNoticeHelper
    {
        /// <summary>
        /// Null until Initialization runs; calling Initialization again replaces it.
        /// </summary>
        private static HttpClient httpClient;

        public static void Initialization(string botKey)
        {
            httpClient = new HttpClient() {
                BaseAddress = new System.Uri("https://qyapi.weixin.qq.com/cgi-bin/webhook/send?key=" + botKey)
            };
        }

        public static async Task<bool> SendTextMessageAsync(string msg)
        {
            // An empty relative URI posts to the base address itself, key query included.
            var reponse = await httpClient.PostAsync(string.Empty, JsonContent.Create(new { msgtype = "text", text = new { content = msg } }));

            // Only the HTTP status is checked, not the response body.
            return reponse.IsSuccessStatusCode;
        }
    }
}
