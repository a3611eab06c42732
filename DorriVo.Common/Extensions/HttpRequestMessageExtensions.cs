using System.Net.Http;
using System.Threading.Tasks;

namespace DorriVo.Common
{
    public static class HttpRequestMessageExtensions
    {
        /// <summary>
        /// A fresh copy of a request for sending again (a request can be sent once): method, address,
        /// headers, properties and a buffered copy of the content with its headers.
        /// </summary>
        public static HttpRequestMessage Clone(this HttpRequestMessage request)
        {
            var clone = new HttpRequestMessage(request.Method, request.RequestUri) { Version = request.Version };
            if (request.Content != null)
            {
                var body = Task.Run(() => request.Content.ReadAsByteArrayAsync()).GetAwaiter().GetResult();
                clone.Content = new ByteArrayContent(body);
                foreach (var header in request.Content.Headers)
                {
                    clone.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            foreach (var header in request.Headers)
            {
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            foreach (var property in request.Properties)
            {
                clone.Properties.Add(property);
            }
            return clone;
        }
    }
}
