namespace DorriVo.Entities
{
    /// <summary>
    /// User Profile Response Model
    /// </summary>
    public class UserDetailsModel
    {
        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// Active
        /// </summary>
        public bool active { get; set; }
        /// <summary>
        /// Country code
        /// </summary>
        public string countryCode { get; set; }
        /// <summary>
        /// Display name
        /// </summary>
        public string displayName { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        public string email { get; set; }
        /// <summary>
        /// Is email verified?
        /// </summary>
        public bool emailVerified { get; set; }
        /// <summary>
        /// First name
        /// </summary>
        public string firstName { get; set; }
        /// <summary>
        /// Last name
        /// </summary>
        public string lastName { get; set; }
        /// <summary>
        /// Language
        /// </summary>
        public string language { get; set; }
        /// <summary>
        /// Phone
        /// </summary>
        public string phone { get; set; }
        /// <summary>
        /// User type
        /// </summary>
        public string userType { get; set; }
        /// <summary>
        /// Avatar
        /// </summary>
        public string avatar { get; set; }
    }
}
