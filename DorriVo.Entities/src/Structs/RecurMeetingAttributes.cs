/*
 * Value type holding the texts and delete flag for a recurring-meeting confirmation; assignment
 * copies it.
 */
namespace DorriVo.Entities.Structs
{
    public struct RecurMeetingAttributes
    {
        public string btnText { get; set; }
        public bool isDelete { get; set; }
        public string header { get; set; }
        public string confirmationMsg { get; set; }
        public string yesBtntext { get; set; }
        public string noBtntext { get; set; }
    }
}
