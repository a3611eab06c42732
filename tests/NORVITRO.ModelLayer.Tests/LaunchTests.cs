using NORVITRO.Services.Tests;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using NORVITRO.Services;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// The app config App.OnStartup fetches before the main window opens, against the test backend
    /// set as the config address.
    /// </summary>
    public class LaunchTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly string _configApi = AppConfigSettings.ConfigApi;

        public LaunchTests()
        {
            AppConfigSettings.ConfigApi = _server.Url + "cfg/";
        }

        public void Dispose()
        {
            AppConfigSettings.ConfigApi = _configApi;
            _server.Dispose();
        }

        [Fact]
        public async Task LaunchReadsTheServersConfigAndAFailedFetchGivesNoConfig()
        {
            _server.Reply(200, "{\"NoInternetIntervalInMinutes\":2}").Reply(404, "not found");

            var fetched = await ConfigService.GetAppConfigAtStart();
            var failed = await ConfigService.GetAppConfigAtStart();

            Assert.StartsWith("/cfg/config?os_type=windows", _server.Requests.First().Path);
            Assert.Equal(2, fetched.Data.NoInternetIntervalInMinutes);
            // App.OnStartup then keeps the config it already had.
            Assert.True(failed.HasError);
            Assert.Null(failed.Data);
        }
    }
}
