/*
 * Declares a disposable HTTP client wrapper that exposes a timeout, a response buffer limit and an
 * endpoint list. It sends GET, POST, PUT, DELETE or prebuilt requests and returns
 * HttpResponseMessage. Most verbs take optional event category and action labels and a payload
 * string next to their HttpContent. GET, POST and SendAsync also take a preLogin flag. Because it
 * extends IDisposable, whoever owns an instance must dispose it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using RestSharp;
using Newtonsoft.Json.Serialization;

namespace NORVITRO.Services.Interfaces
{
    public interface IRestClient:IDisposable
    {
        TimeSpan Timeout { get; }
        uint MaxResponseContentBufferSize { get; }
        Uri[] Endpoints { get; }

        #region Rest Client With Node

        /// <summary>
        /// The HttpRequestMessage already carries a RequestUri, so uri and payLoad are optional
        /// here. refresh and preLogin default to false.
        /// </summary>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage message, string uri = null, string payLoad = null, string eventCategory = null, string eventAction = null, bool refresh = false, bool preLogin = false);
        void ClearEndpoints();
        void CancelPendingRequests();
        Task<HttpResponseMessage> GetAsync(string uri, string eventCategory = null, string eventAction = null, bool preLogin = false);
        Task<HttpResponseMessage> PostAsync(string uri, HttpContent stringContent, string requestData, string eventCategory = null, string eventAction = null, bool MediaType = false, bool preLogin = false);
        Task<HttpResponseMessage> PutAsync(string uri, HttpContent httpContent, string payLoad, string eventCategory = null, string eventAction = null);
        Task<HttpResponseMessage> DeleteAsync(string uri, string payLoad = null, string eventCategory = null, string eventAction = null, HttpContent httpContent = null);
        void SetDefaultHeaders();
        #endregion
    }
}
