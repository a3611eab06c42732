/*
 * Holds a message, a type string and an HTTP status code.
 */
using System.Net;

namespace NORVITRO.Services.Models
{
    public class ResponseBase
    {
        public string Message { get; set; }
        public string Type { get; set; }      
        public HttpStatusCode Code { get; set; }
    }
  
}
