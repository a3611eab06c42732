/*
 * Tests how AppConfig takes a partial server payload through Json.NET and how it matches a room's
 * media engine against the web-supported list. The constructor asserts that app.config settings
 * are already loaded before either test runs. The first test checks the sent fields, the nested
 * defaults left beside them, and the defaults of fields that were left out. The second test checks
 * matching on the top-level and room-level engine names of a constructed AppConfig.
 */
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using Newtonsoft.Json;
using Xunit;

namespace DorriVo.Entities.Tests
{
    public class AppConfigTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this check runs before every test.
        /// </summary>
        public AppConfigTests()
        {
            // As at the client's start: app.config is read before the server configuration.
            Assert.Equal("Dev", BaseAppConfigSettings.DefaultEnv);
        }

        [Fact]
        public void ServerPayloadOverridesOnlyTheFieldsItCarries()
        {
            // Parsed the way ConfigService reads the configuration at start.
            var config = JsonConvert.DeserializeObject<AppConfig>(
                "{\"ScreenShareLoaderInterval\":30,\"webSupportedMediaEngines\":[\"webrtc\"]," +
                "\"agoraBandwidthConfig\":{\"video\":{\"fps\":24}}}");

            Assert.Equal(30, config.ScreenShareLoaderInterval);
            Assert.Equal(new[] { "webrtc" }, config.webSupportedMediaEngines);
            // The constructor's nested defaults are filled in, not replaced.
            Assert.Equal(24, config.agoraBandwidthConfig.video.fps);
            Assert.Equal(848, config.agoraBandwidthConfig.video.width);
            Assert.Equal(1920, config.agoraBandwidthConfig.screenShare.width);
            // Fields the payload leaves out keep their defaults.
            Assert.True(config.IsBulkLogEnabled);
            Assert.False(config.CloudLogginConfig.CloudLoggingEnable);
            // Fifteen default background images; the first is flagged enterprise, the last is not.
            Assert.Equal(15, config.DefaultVBImages.Length);
            Assert.True(config.DefaultVBImages[0].isEnterprise);
            Assert.False(config.DefaultVBImages[14].isEnterprise);
        }

        [Fact]
        public void WebSupportedEngineIsMatchedExactlyOnRoomOrTopLevel()
        {
            var config = new AppConfig();

            // "pexip" at the top level and "jm-media" inside roomDetails both match the defaults.
            Assert.True(config.IsWebSupportedMediaEnginesExists(new UrlDecodeResponse { mediaEngine = "pexip" }));
            Assert.True(config.IsWebSupportedMediaEnginesExists(
                new UrlDecodeResponse { roomDetails = new CallRoomDetails2 { mediaEngine = "jm-media" } }));
            // The match is case-sensitive: "Pexip" fails where "pexip" passed.
            Assert.False(config.IsWebSupportedMediaEnginesExists(new UrlDecodeResponse { mediaEngine = "Pexip" }));
            // With no argument the check returns false.
            Assert.False(config.IsWebSupportedMediaEnginesExists());
        }
    }
}
