using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.Conference.Agora
{
    /// <summary>
    /// A conference member known by its engine uid. The uid is both its id and its user id; the
    /// name is the one given, else the uid. Volume is the level from the last volume report.
    /// </summary>
    public class AgoraParticipant : IDorriVoParticipant
    {
        private readonly uint _uid;
        private readonly bool _isLocal;
        private readonly string _name;
        private readonly uint _volume;

        public AgoraParticipant(uint uid, bool isLocal = false, string name = null, uint volume = 0)
        {
            _uid = uid;
            _isLocal = isLocal;
            _name = name;
            _volume = volume;
        }

        public TaltalixParticipantApplicationType GetApplicationType()
        {
            return TaltalixParticipantApplicationType.TaltalixParticipantAPPLICATIONTYPE_None;
        }

        public string GetId()
        {
            return _uid.ToString();
        }

        public string GetName()
        {
            return _name ?? _uid.ToString();
        }

        public TaltalixParticipantTrust GetTrust()
        {
            return TaltalixParticipantTrust.TaltalixParticipanttrustLocal;
        }

        public string GetUserId()
        {
            return _uid.ToString();
        }

        public bool IsLocal()
        {
            return _isLocal;
        }

        public uint GetUserVolume()
        {
            return _volume;
        }
    }
}
