using System.Windows.Media;

namespace DorriVo.Entities
{
    /// <summary>
    /// User profile model
    /// </summary>
    public class UserProfileModel
    {
        /// <summary>
        /// Empty constructor leaves every field null or false.
        /// </summary>
        public UserProfileModel () { }
        /// <summary>
        /// Optional values default to no close option, no initials and no brush.
        /// </summary>
        public UserProfileModel (string userName, string email, string phone, string avatar, bool closeOption = false, string avatarInitials = null, Brush fillAvatarBrush = null)
        {
            UserName = userName;
            EMail = email;
            Phone = phone;
            Avatar = avatar;
            CloseOption = closeOption;
            AvatarInitials = avatarInitials;
            FillAvatarBrush = fillAvatarBrush;
        }
        /// <summary>
        /// User's name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// User's email
        /// </summary>
        public string EMail { get; set; }
        /// <summary>
        /// User's phone number
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// User's avatar
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// Whether close option
        /// </summary>
        public bool CloseOption { get; set; }
        /// <summary>
        /// Avatar Initials
        /// </summary>
        public string AvatarInitials { get; set; }

        /// <summary>
        /// WPF brush used to fill the avatar background; null when none was passed.
        /// </summary>
        public Brush FillAvatarBrush { get; set; }
    }
    /// <summary>
    /// User Profile Model
    /// </summary>
    public class UpdateProfileModel
    {
        /// <summary>
        /// First name
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// Last name
        /// </summary>
        public string lname { get; set; }
        /// <summary>
        /// Department
        /// </summary>
        public string department { get; set; }
        /// <summary>
        /// Personal note
        /// </summary>
        public string personalNote { get; set; }
        /// <summary>
        /// Job title
        /// </summary>
        public string jobTitle { get; set; }
        /// <summary>
        /// Location
        /// </summary>
        public string location { get; set; }
        /// <summary>
        /// Default region
        /// </summary>
        public string defaultRegion { get; set; }
        /// <summary>
        /// Microphone off
        /// </summary>
        public bool? microphoneOff { get; set; }
        /// <summary>
        /// Video off
        /// </summary>
        public bool? videoOff { get; set; }
    }
}
