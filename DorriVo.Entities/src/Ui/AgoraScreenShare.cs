/*
 * ScreenShareInfo reports a success flag that starts false, plus a message and an
 * AgoraScreenShareInfo holding a uid that defaults to 0 and a token.
 */
namespace DorriVo.Entities.Ui
{
    public class AgoraScreenShareInfo
    {
        public AgoraScreenShareInfo() { }
        public int agoraUid { get; set; } = 0;
        public string agoraToken { get; set; }
    }


    public class ScreenShareInfo
    {
        public bool success { get; set; } = false;
        public string message { get; set; }
        public AgoraScreenShareInfo agoraScreenShareInfo { get; set; }
    }
}
