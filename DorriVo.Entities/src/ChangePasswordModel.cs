namespace DorriVo.Entities
{
    /// <summary>
    /// Change password model
    /// </summary>
    public class ChangePasswordModel
    {
        /// <summary>
        /// Change password model
        /// </summary>
        public ChangePasswordModel(bool close = true)
        {
            // IsClose defaults to true.
            IsClose = close;
        }
        /// <summary>
        /// Change password model
        /// </summary>
        public ChangePasswordModel(string oldPassword, string newPassword)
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
        /// Whether the window should close.
        /// </summary>
        public bool IsClose { get; set; }
    }
}
