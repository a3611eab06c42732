namespace DorriVo.Entities
{
    /// <summary>
    /// Login response model
    /// </summary>
    public class LoginResponseModel
    {
        /// <summary>
        /// Access token
        /// </summary>
        public string access_token { get; set; }
        /// <summary>
        /// Token type
        /// </summary>
        public string token_type { get; set; }
        /// <summary>
        /// Refresh token
        /// </summary>
        public string refresh_token { get; set; }
        /// <summary>
        /// Expires in
        /// </summary>
        public int expires_in { get; set; }
        /// <summary>
        /// The scope
        /// </summary>
        public string scope { get; set; }
        /// <summary>
        /// User details 
        /// </summary>
        public UserDetailsModel profile { get; set; }
        /// <summary>
        /// VC Room details
        /// </summary>
        public RoomDetailsModel room { get; set; }
    }

    /// <summary>
    /// Login response node model
    /// </summary>
    public class LoginResponseNodeModel
    {
        /// <summary>
        /// Status
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// Time limited access token
        /// </summary>
        public string token { get; set; }
        /// <summary>
        /// JWT
        /// </summary>
        public string jwt { get; set; }
        /// <summary>
        /// Refresh token
        /// </summary>
        public string refToken { get; set; }
        /// <summary>
        /// Time when JWT expires
        /// </summary>
        public string jwt_expires_on { get; set; }
        /// <summary>
        /// Time when refresh token expires
        /// </summary>
        public string refToken_expires_on { get; set; }
        /// <summary>
        /// Auth key
        /// </summary>
        public string authKey { get; set; }
    }

    /// <summary>
    /// Login response model
    /// </summary>
    public class MultiLoginResponseModel
    {
        /// <summary>
        /// Custom Code
        /// </summary>
        public string customCode { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        public string status { get; set; }
    }
}
