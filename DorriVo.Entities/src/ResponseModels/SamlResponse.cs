/*
 * SAML login record: a platform, an auth URL, a token and a creation time.
 */
using System;

namespace DorriVo.Entities.ResponseModels
{
    public class SamlResponse
    {
        public string _id { get; set; }
        public string platform { get; set; }
        public string authUrl { get; set; }
        public string token { get; set; }
        public DateTime cOn { get; set; }
    }
}
