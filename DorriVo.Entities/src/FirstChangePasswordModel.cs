namespace DorriVo.Entities
{
    /// <summary>
    /// First change password model
    /// </summary>
    public class FirstChangePasswordModel
    {
        /// <summary>
        /// First change password model
        /// </summary>
        public FirstChangePasswordModel(bool close = true)
        {
            // IsClose defaults to true.
            IsClose = close;
        }
        /// <summary>
        /// First change password model
        /// </summary>
        public FirstChangePasswordModel(string oldPassword, string newPassword)
        {
            // IsClose stays false in this constructor.
            OldPassword = oldPassword;
            NewPassword = newPassword;
        }

        /// <summary>
        /// Old password
        /// </summary>
        public string OldPassword { get; set; }

        /// <summary>
        /// New password
        /// </summary>
        public string NewPassword { get; set; }

        /// <summary>
        /// Whether the first password change window should close.
        /// </summary>
        public bool IsClose { get; set; }
    }
}
