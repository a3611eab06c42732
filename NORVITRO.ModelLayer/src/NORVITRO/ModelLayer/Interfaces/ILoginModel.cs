namespace NORVITRO.ModelLayer.Interfaces
{
    using System.Threading.Tasks;

    /// <summary>
    /// LoginModel interface methods
    /// </summary>
    public interface ILoginModel
    {
        /// <summary>
        /// Starts the Google sign-in flow; results arrive outside this call since it returns
        /// nothing.
        /// </summary>
        void SignInGoogleMail();

        /// <summary>
        /// Starts the Facebook sign-in flow; results arrive outside this call since it returns
        /// nothing.
        /// </summary>
        void SignInFacebook();

        /// <summary>
        /// UsrName validation
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        string Validation(string userName);

        /// <summary>
        /// email is optional for the SAML flow; eventCategory and eventAction label analytics.
        /// </summary>
        Task<bool> SAMLLogin(string endPoint, string eventCategory, string eventAction, string email = null, bool solleraLogin = false);
        /// <summary>
        /// Returns a string result for the caller to act on.
        /// </summary>
        Task<string> Login(string userName);
        /// <summary>
        /// isValid is passed by the caller to say whether the number has already been checked.
        /// </summary>
        Task<string> GetOTPMethod(string mobileNo, bool isValid);
        /// <summary>
        /// Returns a string result rather than a bool so the caller can show the message.
        /// </summary>
        Task<string> EmailLogin(string userName, string password);
        /// <summary>
        /// Finishes mobile login with an OTP obtained through GetOTPMethod.
        /// </summary>
        Task<string> MobileLogin(string mobileNo, string otp);

        /// <summary>
        /// Call API for logout on server
        /// </summary>
        Task LogOutAsync();
    }
}
