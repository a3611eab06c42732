/*
 * Bundles call settings into one struct, copied on assignment: participant info, call data, audio
 * and video flags, caller and direct-call flags, host name and source page.
 */
using DorriVo.Entities.Ui;

namespace DorriVo.Entities.Structs
{
    public struct CallingParam
    {
        public DorriVoParticipants roomConnectionStatusInfo { get; set; }
        public CallDataModel CallData { get; set; }
        public bool IsAudio { get; set; }
        public bool IsCaller { get; set; }
        public string HostName { get; set; }
        public string SourcePage { get; set; }
        public bool IsDirectCall { get; set; }
        public bool IsVideo { get; set; }
    }
}
