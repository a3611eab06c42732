using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Conference.Agora;
using Xunit;

namespace DorriVo.MediaEngine.Tests
{
    /// <summary>
    /// The engine as App.OnStartup sets it up before any screen reads it: the join, conference
    /// and settings screens find the Agora connector (not yet initialised: the join screen does
    /// that) and the device manager it fills.
    /// </summary>
    public class StartSetupTests
    {
        [Fact]
        public void TheStartLeavesTheConnectorAndItsDeviceManagerForTheScreens()
        {
            TaltalixCallWrapper.Initialize();
            DeviceManager.GetAgoraInstance(TaltalixCallWrapper.GetInstance());

            Assert.IsType<AgoraConnectorWrapper>(TaltalixCallWrapper.GetInstance());
            Assert.False(TaltalixCallWrapper.GetInstance().Initialized);
            Assert.NotNull(DeviceManager.GetInstance());
        }
    }
}
