using System.Linq;
using agora.rtc;
using Connector.Model;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Conference.Agora;
using Xunit;

namespace DorriVo.MediaEngine.Tests
{
    /// <summary>
    /// The device lists the wrapper fills from the engine. Selecting through the Selected*
    /// setters raises the change on the WPF dispatcher, so only the selections the engine
    /// reports (SetVidyoSelected*) run under Mono.
    /// </summary>
    public class DeviceManagerTests
    {
        [Fact]
        public void MicrophonesTheEngineListsAreSelectedOneAtATime()
        {
            DeviceManager devices = DeviceManager.GetAgoraInstance(AgoraConnectorWrapper.GetInstance());
            IAgoraRtcEngine engine = AgoraRtcEngine.GetEngine(new RtcEngineConfig("app", new LogConfig(), AREA_CODE.AREA_CODE_GLOB));
            foreach (DeviceInfo device in engine.GetAgoraRtcAudioRecordingDeviceManager().EnumerateRecordingDevices())
            {
                devices.AddLocalMicrophone(new LocalMicrophoneModel(new AgoraLocalMicrophone(device.deviceId, device.deviceName)));
            }

            Assert.Equal(new[] { "microphone-1", "microphone-2" }, devices.LocalMicrophones.Select(m => m.Id));

            devices.SetVidyoSelectedLocalMicrophone(new LocalMicrophoneModel(new AgoraLocalMicrophone("microphone-2", "")));
            Assert.Equal("Stand-in Headset Microphone", devices.SelectedMicroPhone.DisplayName);
            Assert.Equal(new[] { false, true }, devices.LocalMicrophones.Select(m => m.IsStreamingAudio));

            // A microphone not listed yet is added, then selected.
            devices.SetVidyoSelectedLocalMicrophone(new LocalMicrophoneModel(new AgoraLocalMicrophone("usb-1", "USB Microphone")));
            Assert.Equal(new[] { false, false, true }, devices.LocalMicrophones.Select(m => m.IsStreamingAudio));
            Assert.Equal("usb-1", devices.SelectedMicroPhone.Id);
        }
    }
}
