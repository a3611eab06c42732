namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// Audio and video are nullable but start false, not null.
    /// </summary>
    public class RequestNewMeeting
    {
        public bool? video { get; set; } = false;
        public bool? audio { get; set; } = false;
        public bool personnelRoom { get; set; }
        public string sourcePage { get; set; } = "Home";
        /// <summary>
        /// bool property to check whether to join call with transfer call
        /// </summary>
        public bool isOnAddTransferScreen { get; set; }
        public bool transferCall { get; set; }
    }
}
