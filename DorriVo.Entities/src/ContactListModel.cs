/*
 * Holds three flags for the contact list, all set by one constructor whose parameters default to
 * false.
 */
namespace DorriVo.Entities
{
    public class ContactListModel
    {
        public bool IsVCRoomReturn { get; set; }
        public bool IsVCSelected { get; set; }

        public bool RTCCheck { get; set; }

        /// <summary>
        /// Parameter names differ from the properties they set: rctCheck sets RTCCheck and
        /// returnFromCall sets IsVCRoomReturn.
        /// </summary>
        public ContactListModel(bool rctCheck = false, bool returnFromCall = false, bool isVCSelected = false)
        {
            RTCCheck = rctCheck;
            IsVCRoomReturn = returnFromCall;
            IsVCSelected = isVCSelected;
        }
    }
}
