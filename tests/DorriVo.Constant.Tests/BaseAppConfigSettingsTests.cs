/*
 * Checks the values BaseAppConfigSettings loads from the test App.config for the default
 * environment. It then switches to "Pro" and checks the derived endpoints, the environment name
 * and which settings become null. An empty name is shown to change nothing, and the finally block
 * switches back to DefaultEnv so other tests see the original settings.
 */
using DorriVo.Constant;
using Xunit;

namespace DorriVo.Constant.Tests
{
    public class BaseAppConfigSettingsTests
    {
        [Fact]
        public void ReadsTheConfigurationAndSwitchesEnvironment()
        {
            // The static constructor reads App.config and loads DefaultEnv ("Dev").
            Assert.True(BaseAppConfigSettings.Logging);
            Assert.Equal(9, BaseAppConfigSettings.MaxTiles);
            Assert.Equal("Dev", BaseAppConfigSettings.DefaultEnv);
            Assert.Equal("http://127.0.0.1:8080/api/", BaseAppConfigSettings.ApiAddress);
            Assert.Equal("ws://127.0.0.1:8080/socket", BaseAppConfigSettings.wsSocketAddress);
            Assert.Equal("dev-app-id", BaseAppConfigSettings.AgoraAppId);
            Assert.True(BaseAppConfigSettings.ShowEnvironmentSelectionPopup);

            try
            {
                BaseAppConfigSettings.BaseEnvChange("Pro");

                Assert.Equal("http://localhost:8443/api/", BaseAppConfigSettings.ApiAddress);
                // The switch also rewrites Constants.BaseEndPoint and WSEndPoint, not only the
                // BaseAppConfigSettings values.
                Assert.Equal("http://localhost:8443/api/", Constants.BaseEndPoint);
                Assert.Equal("ws://localhost:8443/socket", Constants.WSEndPoint);
                // Env is "prod" for the switch name "Pro", so Env is not just the name passed in.
                Assert.Equal("prod", BaseAppConfigSettings.Env);
                Assert.False(BaseAppConfigSettings.ShowEnvironmentSelectionPopup);
                // Keys that "Pro" lacks leave their settings null; the unprefixed key stays.
                Assert.Null(BaseAppConfigSettings.AgoraAppId);
                Assert.Null(BaseAppConfigSettings.AppName);
                Assert.Equal("http://127.0.0.1:9000/delete/", BaseAppConfigSettings.TaltalixCloudDeleteApiBaseUrl);

                // An empty name keeps the current environment.
                BaseAppConfigSettings.BaseEnvChange("");
                Assert.Equal("prod", BaseAppConfigSettings.Env);
            }
            finally
            {
                // Switching back to DefaultEnv ("Dev", as asserted above) restores the static
                // settings that other tests in this assembly read.
                BaseAppConfigSettings.BaseEnvChange(BaseAppConfigSettings.DefaultEnv);
            }
        }
    }
}
