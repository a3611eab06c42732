using Connector.Model;

namespace DorriVo.MediaEngine.ListenerInterface
{

    /// <summary>
    /// Receives microphone audio energy levels.
    /// </summary>
    public interface IDorriVoLocalMicrophoneEnergyListener
    {
        /// <summary>
        /// xVidyoLocalAudioInputChannelEnergy event can have more than 1 "localMicrophone"
        /// hence keeping the old one as is.
        /// </summary>
        /// <param name="localMicrophone"></param>
        /// <param name="audioEnergy"></param>
        void OnLocalMicrophoneEnergy(LocalMicrophoneModel localMicrophone, int audioEnergy);

        /// <summary>
        /// Overload with no microphone argument, for sources that report one level only.
        /// </summary>
        void OnLocalMicrophoneEnergy(int audioEnergy);
    }

}
