/*
 * Extends ProfilePicInfo with recent-call fields: call type and time, group id, title, member list
 * and a missed-call flag. Each setter stores its value and calls the inherited
 * RaisePropertyChanged with its property name.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities.ResponseModels;
using System.Collections.Generic;

namespace DorriVo.Entities.Ui.Contacts
{
   public class RecentCallDetailsModel: ProfilePicInfo
    {
        /// <summary>
        /// Type and time are held as strings; nothing here checks or parses them.
        /// </summary>
        private string _callType;
        public string CallType
        {
            get { return _callType; }
            set { _callType = value; this.RaisePropertyChanged("CallType"); }
        }
        private string _callTime;
        public string CallTime
        {
            get { return _callTime; }
            set { _callTime = value; this.RaisePropertyChanged("CallTime"); }
        }
        private string _groupID;
        public string GroupID
        {
            get { return _groupID; }
            set { _groupID = value; this.RaisePropertyChanged("GroupID"); }
        }
        private string _callTitle;
        public string CallTitle
        {
            get { return _callTitle; }
            set { _callTitle = value; this.RaisePropertyChanged("CallTitle"); }
        }
        /// <summary>
        /// Only replacing the whole list raises a change. Adding or removing members in the
        /// existing List raises nothing, so bound views miss those edits.
        /// </summary>
        private List<CallMembers> _callMembers;
        public List<CallMembers> CallMembers
        {
            get { return _callMembers; }
            set { _callMembers = value; this.RaisePropertyChanged("CallMembers"); }
        }
        private bool _isMissedCall;
        public bool IsMissedCall
        {
            get { return _isMissedCall; }
            set { _isMissedCall = value; this.RaisePropertyChanged("IsMissedCall"); }
        }
    }
}
