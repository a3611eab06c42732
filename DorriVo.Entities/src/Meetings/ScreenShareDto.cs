/*
 * Holds a token, a numeric uid and an HD flag that defaults to false.
 */
namespace DorriVo.Entities.Meetings
{
    public class ScreenShareDto
    {
        public string agoraToken { get; set; }
        public int agoraUid { get; set; }
        public bool isHDSharingEnabled { get; set; } = false;
    }
}
