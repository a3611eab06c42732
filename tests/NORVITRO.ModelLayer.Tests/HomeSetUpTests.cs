/*
 * Replays the home page's sign-in set-up against the test backend. ServiceUtility fetches the
 * profile, which is expected to land in the global UserProfile and wire up the socket once.
 * ScheduleModel then loads the meetings for a given date. The replies are queued in request order,
 * so the profile fetch must run first. Dispose clears the container and the globals that the
 * set-up writes.
 */
using NORVITRO.Services.Tests;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.ResponseModels;
using GalaSoft.MvvmLight.Ioc;
using Moq;
using NORVITRO.ModelLayer.Meetings;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// The sign-in set-up the home page runs on its first load after a sign-in: the profile (which
    /// connects the socket), then the day's meetings, against the test backend.
    /// </summary>
    public class HomeSetUpTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();

        public HomeSetUpTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            // A non-null AppConfig is in place before the profile fetch, and Dispose clears it.
            BaseGlobalVariables.Instance.AppConfig = new AppConfig();
        }

        public void Dispose()
        {
            SimpleIoc.Default.Reset();
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.AppConfig = null;
            BaseGlobalVariables.Instance.DashBoardMeetingDetails = null;
            BaseGlobalVariables.Instance.ResetToken();
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task SignInSetUpFetchesTheProfileConnectsTheSocketAndLoadsTheDaysMeetings()
        {
            var socket = new Mock<ISocketService>();
            SimpleIoc.Default.Register(() => Mock.Of<IGenericPubnubService>());
            var serviceUtility = new ServiceUtility(Mock.Of<IDialogService>(), Mock.Of<IConferenceService>(), Mock.Of<IConfigService>(),
                socket.Object, Mock.Of<IReportProblemService>(), Mock.Of<IStorageService>(), _client);
            // The real ProfileService is registered in the container with the test client, while
            // ScheduleModel is given a mock IProfileService.
            SimpleIoc.Default.Register<IProfileService>(() => new ProfileService(_client, serviceUtility));
            var scheduleModel = new ScheduleModel(new ScheduleService(_client, serviceUtility), Mock.Of<IDialogService>(),
                Mock.Of<IConferenceService>(), serviceUtility, Mock.Of<IProfileService>());
            // The first reply answers the profile request and the second answers the meetings
            // request.
            _server.Reply(200, "{\"_id\":\"me\",\"name\":\"Asha\"}").Reply(200, "{\"dashboardMeetings\":[{\"_id\":\"m-1\"}]}");

            // As HomeViewModel's DoLoginFlowChecks and ListLoadedMethod run them (the launch-only
            // steps of GetUserProfile are left out: they touch this machine's settings and processes).
            await serviceUtility.GetUserProfile(null, false);
            // The expected query starts with the date followed by T00:00:00, so the date string is
            // sent as a date-time. StartsWith leaves whatever follows unchecked.
            await scheduleModel.GetDashboardMeetingsAsync("2030-01-02");

            Assert.Equal("me", BaseGlobalVariables.Instance.UserProfile._id);
            // Wireup must be called exactly once, with true.
            socket.Verify(s => s.Wireup(true), Times.Once());
            var paths = _server.Requests.Select(r => r.Path).ToArray();
            Assert.Equal("/api/my_profile", paths[0]);
            Assert.StartsWith("/api/dashboardmeetings/v1?date=2030-01-02T00:00:00", paths[1]);
            // The meetings are kept in DashBoardMeetingDetails.
            Assert.Equal("m-1", BaseGlobalVariables.Instance.DashBoardMeetingDetails.Single()._id);
        }
    }
}
