/*
 * Extends ProfilePicInfo with two identifier strings. Both setters call the inherited
 * RaisePropertyChanged on every assignment, so bound views refresh whenever either id changes.
 */
namespace NORVITRO.ModelLayer.Conference.DTOs
{
    public class WaitingRoomDto : DorriVo.Entities.Ui.ProfilePicInfo
    {
        private string _dorriVoId;

        public string DorriVoId
        {
            get { return _dorriVoId; }
            set { _dorriVoId = value; RaisePropertyChanged(() => DorriVoId); }
        }

        private string _waitingRoomId;

        public string WaitingRoomId
        {
            get { return _waitingRoomId; }
            set { _waitingRoomId = value; RaisePropertyChanged(() => WaitingRoomId); }
        }
    }
}
