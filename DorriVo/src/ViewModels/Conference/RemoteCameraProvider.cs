/*
 * Hands out remote cameras from the conference view model up to a budget fixed at construction,
 * and returns null once the budget is spent, for a null id, or in audio-only mode.
 */
using DorriVo.MediaEngine.Conference;
using NORVITRO.ViewModels.Conference.Customlayout;

namespace NORVITRO.ViewModels.Conference
{
    public class RemoteCameraProvider : IRemoteCameraProvider
    {
        private readonly ConferenceViewModel2 _model;
        private uint _remoteCamerasLeft;
        private readonly bool _isAudioOnly;
        public RemoteCameraProvider(ConferenceViewModel2 model, uint maxRemoteCameras, bool isAudioOnly)
        {
            _remoteCamerasLeft = maxRemoteCameras;
            _model = model;
            _isAudioOnly = isAudioOnly;
        }

        public ITaltalixRemoteCamera GetRemoteCamera(string participantId)
        {
            if (_remoteCamerasLeft == 0 || participantId == null || _isAudioOnly)
            {
                return null;
            }

            ITaltalixRemoteCamera remoteCamera = _model.GetRemoteCamera(participantId);
            if (remoteCamera != null)
            {
                // Only a camera actually returned counts against the budget. E.g. with a budget of
                // 2 and one failed lookup, two later hits are still served.
                --_remoteCamerasLeft;
            }

            return remoteCamera;
        }
    }
}
