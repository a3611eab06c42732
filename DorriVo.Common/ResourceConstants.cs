namespace DorriVo.Common
{
    /// <summary>
    /// Keys of the icons DorriVoResourceLoader resolves to image paths; the two BASE64 values are
    /// small images inlined as base64 PNG data.
    /// </summary>
    public static class ResourceConstants
    {
        public const string BADNETWORKICON = "Icon_badnetworkicon";
        public const string BLUEALERT = "Icon_bluealert";
        public const string BLUECLOSE = "Icon_blueclose";
        public const string BLUR = "Icon_blur";
        public const string CHATDELETE = "Icon_chatdelete";
        public const string CLOSEORANGE = "Icon_closeorange";
        public const string DOWNLOADFILE = "Icon_downloadfile";
        public const string FILEINFO = "Icon_fileinfo";
        public const string GOODNETWORKICON = "Icon_goodnetworkicon";
        public const string INFOICON = "Icon_infoicon";
        public const string LOWERHANDSICON = "Icon_lowerhandsicon";
        public const string ORANGEINFO = "Icon_orangeinfo";
        public const string PARTICIPANTLISTDOWNBASE64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";
        public const string PARTICIPANTLISTUPBASE64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";
        public const string PARTICIPANTSLISTDOWN = "Icon_participantslistdown";
        public const string PARTICIPANTSLISTUP = "Icon_participantslistup";
        public const string PIPCUSTOMIMAGE = "Icon_pipcustomimage";
        public const string PIPNONE = "Icon_pipnone";
        public const string POORNETWORKICON = "Icon_poornetworkicon";
        public const string POORNETWORKINFO = "Icon_poornetworkinfo";
        public const string RAISEHANDICON = "Icon_raisehandicon";
        public const string REACTIONAHEARTICON = "Icon_reactionahearticon";
        public const string REACTIONCELEBRATEICON = "Icon_reactioncelebrateicon";
        public const string REACTIONCLAPICON = "Icon_reactionclapicon";
        public const string REACTIONHEARTEYESICON = "Icon_reactionhearteyesicon";
        public const string REACTIONHIGHFIVEICON = "Icon_reactionhighfiveicon";
        public const string REACTIONSADICON = "Icon_reactionsadicon";
        public const string REACTIONSMILEICON = "Icon_reactionsmileicon";
        public const string REACTIONTHUMBUPICON = "Icon_reactionthumbupicon";
        public const string SHAREENTIRESCREENICON = "Icon_shareentirescreenicon";
        public const string SHAREWHITEBOARDSICON = "Icon_sharewhiteboardsicon";
        public const string SHAREWINDOWSICON = "Icon_sharewindowsicon";
        public const string STAR = "Icon_star";
        public const string SUCCESS = "Icon_success";
        public const string SUCCESSTICKMARK = "Icon_successtickmark";
        public const string WARNINGICON = "Icon_warningicon";
    }
}
