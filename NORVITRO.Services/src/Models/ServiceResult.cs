/*
 * Wraps a service's data together with error and dialog details. In the services shown, a failure
 * sets HasError and Message and leaves Data at whatever it held before.
 */
using System.Net;

namespace NORVITRO.Services.Models
{
    public class ServiceResult<T>
    {
        public T Data { get; set; }
        public bool HasError { get; set; }
        public int? ErrorCode { get; set; }
        public bool ShowDialog { get; set; }
        public string Message { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public DialogModel DialogModel { get; set; }
        public string Token { get; set; }   
    }
}
