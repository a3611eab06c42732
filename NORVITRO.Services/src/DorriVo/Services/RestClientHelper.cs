/*
 * Creates a single RestClient once; Instance and GetInstance both return that same object.
 */
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;

namespace DorriVo.Services
{
    public static class RestClientHelper
    {
        public static readonly IRestClient Instance = new RestClient();

        public static IRestClient GetInstance() => Instance;
    }
}
