/*
 * Login reply: a success flag, user id, root and app folder keys, device key, group code and
 * storage id. AuthTokenModel holds the access and refresh tokens and two session tokens, with
 * expiresIn kept as a string rather than a number.
 */
namespace DorriVo.Entities
{
    public class TaltalixCloudLoginResponseModel
    {
        public bool success { get; set; }
        public string userId { get; set; }
        public AuthTokenModel authToken { get; set; }
        public string rootFolderKey { get; set; }
        public string deviceKey { get; set; }
        public string dcGroupCode { get; set; }
        public long storageId { get; set; }
        public string appFolderKey { get; set; }
    }

    public class AuthTokenModel
    {
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public string encSessionToken { get; set; }
        public string sessionToken { get; set; }
        public string expiresIn { get; set; }
    }
}
