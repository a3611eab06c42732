namespace DorriVo.Entities
{
    /// <summary>
    /// Log in Data Transfer Object
    /// </summary>
    public class LoginDto
    {
        public LoginDto() { }
        /// <summary>
        /// RefreshRequired is not set here and stays false.
        /// </summary>
        public LoginDto(string userName, string password, bool forceLogout = false, bool loginFlow = false)
        {
            UserName = userName;
            Password = password;
            ForceLogout = forceLogout;
            LoginFlow = loginFlow;
        }
        /// <summary>
        /// User name (email)
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// To force logout or not
        /// </summary>
        public bool ForceLogout { get; set; }

        /// <summary>
        /// Returns to login
        /// </summary>
        public bool RefreshRequired { get; set; }

        /// <summary>
        /// Open Login with login flow
        /// </summary>
        public bool LoginFlow { get; set; }
    }

    /// <summary>
    /// Pre login model
    /// </summary>
    public class PreLoginModel
    {
        /// <summary>
        /// IsReset starts false.
        /// </summary>
        public PreLoginModel() { }

        /// <summary>
        /// Is reset?
        /// </summary>
        public bool IsReset { get; set; }
    }

    /// <summary>
    /// White Listing
    /// </summary>
    public class WhiteListing
    {
        /// <summary>
        /// Message type with no data.
        /// </summary>
        public WhiteListing() { }
    }
}
