/*
 * Receives local speaker add, remove, selection and state notifications with the
 * IDorriVoLocalSpeaker wrapper; state updates also carry a DorriVoDeviceState.
 */
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoLocalSpeakerListener
    {
        void OnLocalSpeakerAdded(IDorriVoLocalSpeaker localSpeaker);

        void OnLocalSpeakerRemoved(IDorriVoLocalSpeaker localSpeaker);

        void OnLocalSpeakerSelected(IDorriVoLocalSpeaker localSpeaker);

        void OnLocalSpeakerStateUpdated(IDorriVoLocalSpeaker localSpeaker, DorriVoDeviceState state);
    }
}
