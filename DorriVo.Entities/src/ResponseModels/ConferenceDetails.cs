/*
 * Data shapes for people and conferences. Member carries contact details, an optional ImageMeta
 * and a display-name helper, while ConferenceDetails lists ConfParticipant entries alongside
 * recording flags.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    [System.Serializable]
    public class ImageMeta
    {
        public string baseurl { get; set; }
        public string filePath { get; set; }
        public string path { get; set; }
    }
    public class Member
    {
        public ImageMeta imageMeta { get; set; }

        public string _id { get; set; }
        public string name { get; set; }
        public string phoneNo { get; set; }

        public string email { get; set; }

        /// <summary>
        /// Joins name and lname with one space only when lname is non-empty. Name "A" with lname
        /// "B" gives "A B", and lname null or "" gives "A". Name null with lname "B" gives " B",
        /// since C# concatenation treats a null string as empty.
        /// </summary>
        public string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(lname))
                    return name + " " + lname;
                return name;
            }
        }

        public string lname { get; set; }

        public string status { get; set; }

        public bool isOTT { get; set; }
        /// <summary>
        /// Nullable, so null means no value was given, which is distinct from false.
        /// </summary>
        public bool? isDataProtection { get; set; }

        public string tenantId { get; set; }
    }
    public class ConfParticipant
    {
        public string participantID { get; set; }
        public string displayName { get; set; }
    }

    public class ConferenceDetails
    {
        public bool isRecordingAllowedForRoom { get; set; }
        public bool currentlyRecording { get; set; }
        public List<ConfParticipant> participants { get; set; }
        public string historyId { get; set; }
        public string userId { get; set; }
        public string tenantId { get; set; }
        public int total { get; set; }
        public string _id { get; set; }
        public int __v { get; set; }
    }

}
