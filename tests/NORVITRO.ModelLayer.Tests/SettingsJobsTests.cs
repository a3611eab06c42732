/*
 * Runs the profile-menu and settings services, and the models that call them, against a local
 * TestServer, then checks each HTTP request they send and the state they leave in
 * BaseGlobalVariables. xUnit creates a new instance for each test, so the constructor points the
 * process-wide endpoint and token at a fresh server. Dispose then puts back every global a test
 * may change, so no test sees another's leftovers. Some tests also write real files (logs, an
 * updater script, the local profile) and remove or restore them in finally blocks.
 */
using NORVITRO.Services.Tests;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Login;
using GalaSoft.MvvmLight.Ioc;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Socket_Layer;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// The profile menu's and settings' jobs as their view models call them: profile save,
    /// presence, report a problem with its logs, the update check, feedback after a call, the
    /// profile photo, WhatsApp notifications, the voucher and the meeting preferences, against the
    /// test backend; and the settings kept in the local profile file.
    /// </summary>
    public class SettingsJobsTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own server. Replies queued with Reply answer requests in order, and
        /// every request is recorded in Requests for the asserts.
        /// </summary>
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        /// <summary>
        /// The static host name is saved here so Dispose can restore it after the tests that point
        /// it at a local port.
        /// </summary>
        private readonly string _hostName = AppConfigSettings.HostName;

        public SettingsJobsTests()
        {
            // Every API call built from BaseEndPoint lands on this server, so the asserts see
            // paths such as "/api/my_profile".
            Constants.BaseEndPoint = _server.Url + "api/";
            // The upload test expects this exact value, with no scheme, in the Authorization
            // header.
            DorriVoConstant.Accesstoken = "access-1";
        }

        public void Dispose()
        {
            // SimpleIoc.Default and BaseGlobalVariables.Instance are shared by the whole process,
            // so each value a test sets must be reset here. Clearing the container also lets the
            // next test register the same interfaces again.
            SimpleIoc.Default.Reset();
            AppConfigSettings.HostName = _hostName;
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.VoucherDetails = null;
            BaseGlobalVariables.Instance.AppConfig = null;
            BaseGlobalVariables.Instance.MsiInstalled = false;
            BaseGlobalVariables.Instance.NORVITROLogin = false;
            BaseGlobalVariables.Instance.IsShowConnectedTime = BaseGlobalVariables.Instance.MaximiseCallScreen = false;
            BaseGlobalVariables.Instance.IsMuteMicrophoneEnabled = BaseGlobalVariables.Instance.IsAddAppStartUp = false;
            // Noise reduction is put back to true, unlike the other switches. The settings
            // round-trip test flips each of them away from these values.
            BaseGlobalVariables.Instance.IsNoiseReductionChecked = true;
            BaseGlobalVariables.Instance.DorriVoTune = null;
            BaseGlobalVariables.Instance.ResetToken();
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task SavedProfileSendsOnlyTheFormsFieldsAndKeepsTheReloadedProfile()
        {
            // The first reply answers the PUT save and the second the reloaded profile, whose
            // department ends up in the global profile.
            _server.Reply(200, "{}").Reply(200, "{\"_id\":\"me\",\"name\":\"Asha\",\"department\":\"Sales\"}");
            var service = new ProfileService(_client, new Mock<IServiceUtility>().Object);

            // As ProfileSettingsViewModel saves and then reloads the profile.
            Assert.True((await service.UpdateProfile(new UpdateProfileModel { name = "Asha", lname = "Rao", department = "Sales" })).Data);
            await service.GetUserProfileFromNodeAPI(false);

            // Requests keep their order, so the first one is the save and the last one is the
            // reload.
            var save = _server.Requests.First();
            Assert.Equal("PUT /api/my_profile/update", save.Method + " " + save.Path);
            var body = JObject.Parse(save.Body);
            Assert.Equal("Rao", (string)body["lname"]);
            // The join defaults (microphone, video) are not the form's to reset.
            Assert.Equal(new[] { "name", "lname", "department" }, body.Properties().Select(p => p.Name));
            Assert.Equal("/api/my_profile", _server.Requests.Last().Path);
            Assert.Equal("Sales", BaseGlobalVariables.Instance.UserProfile.department);
        }

        [Fact]
        public async Task ChosenPresenceIsSentWithoutWaitingForANetworkChange()
        {
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me" };
            // The mocks go into the shared container for the socket service to resolve. Dispose's
            // Reset removes them.
            SimpleIoc.Default.Register(() => new Mock<IJournalService>().Object);
            SimpleIoc.Default.Register(() => new Mock<IMessageProcesser>().Object);

            // MainViewModel's UserStatus hands the status picked in the profile menu to the socket service.
            await new SocketService(_client).SetPresenceState("busy");

            // Single also proves that setting presence sends nothing besides the one PUT.
            var request = _server.Requests.Single();
            Assert.Equal("PUT /api/notifications/setuserstatus", request.Method + " " + request.Path);
            Assert.Equal("busy", (string)JObject.Parse(request.Body)["status"]);
        }

        [Fact]
        public async Task SocketReconnectedAtSignInStillFollowsTheNetwork()
        {
            SimpleIoc.Default.Register(() => new Mock<IJournalService>().Object);
            SimpleIoc.Default.Register(() => new Mock<IMessageProcesser>().Object);
            SimpleIoc.Default.Register(() => Mock.Of<IGenericPubnubService>());
            var wsEndPoint = Constants.WSEndPoint;
            // Points the socket at a local port from FreePort instead of the real endpoint. The
            // finally block restores the original value.
            Constants.WSEndPoint = "ws://127.0.0.1:" + TestServer.FreePort() + "/socket";
            var socket = new SocketService(_client);
            // The instance itself is not kept. The static ConnectWebSocket calls below work on the
            // socket passed in here, as the listener check shows.
            new ServiceUtility(Mock.Of<IDialogService>(), Mock.Of<IConferenceService>(), Mock.Of<IConfigService>(), socket,
                Mock.Of<IReportProblemService>(), Mock.Of<IStorageService>(), _client);
            try
            {
                // A sign-in fetches the profile twice (the sign-in, then the home page's set-up),
                // and each fetch reconnects the socket.
                await ServiceUtility.ConnectWebSocket();
                await ServiceUtility.ConnectWebSocket();

                // Reads the private static delegate behind the event by reflection.
                // GetInvocationList returns one entry per subscriber. If nothing is subscribed,
                // the field is null and the call throws, which fails the test.
                var listeners = ((Delegate)typeof(NetworkEventsObserver).GetField(nameof(NetworkEventsObserver.NetworkAvailabilityChanged),
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).GetInvocationList();
                // Contains only requires the socket to still be among the listeners after two
                // reconnects. It does not count how many times it is subscribed.
                Assert.Contains(listeners, listener => listener.Target == socket);
            }
            finally
            {
                // Closing the socket stops any connection attempt from outliving the test.
                socket.Close();
                Constants.WSEndPoint = wsEndPoint;
            }
        }

        [Fact]
        public async Task ReportWithLogsUploadsTheArchiveToTheHostThenSendsTheReportWithItsFileId()
        {
            // Clears the token set by the constructor, for this test only.
            DorriVoConstant.Accesstoken = null;
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The logs folder sits under the machine-wide application data. It is created if
            // missing and deleted afterwards only if this test created it.
            var logs = Path.Combine(appData, "NORVITRO", "NORVITROLogs");
            var hadLogs = Directory.Exists(logs);
            Directory.CreateDirectory(logs);
            // The problem time also names the report folder. SendReport creates that folder under
            // appData\NORVITRO, and the finally block deletes it by the same name.
            var problemTime = DateTime.Now.AddMinutes(-5);
            // The only queued reply answers the archive upload. Its id must come back as fileId in
            // the report that follows.
            _server.Reply(200, "{\"id\":\"file-1\"}");
            try
            {
                // TlsFront puts HTTPS on its own port in front of _server, so requests made over
                // https to that host still appear in _server.Requests. It is disposed before the
                // asserts.
                using (var https = new TlsFront(_server))
                {
                    AppConfigSettings.HostName = "127.0.0.1:" + https.Port;
                    var report = new ReportProblemModel { feature = "Chat", problemType = "Other", problemDescription = "No sound", IsIncludeFile = true };

                    Assert.True((await new ReportProblemService(_client).SendReport(report, problemTime)).Data);
                }
            }
            finally
            {
                // The format must match the folder name exactly, down to milliseconds, or Delete
                // throws and the test fails.
                Directory.Delete(Path.Combine(appData, "NORVITRO", "ReportLog" + problemTime.ToString("yyyy-MM-dd-HH-mm-ss-fff")), true);
                if (!hadLogs) Directory.Delete(logs);
            }

            var upload = _server.Requests.First();
            Assert.Equal("POST /upload/stream", upload.Method + " " + upload.Path);
            // The archive is sent as multipart form data in a part named "myfile", with a file
            // name that starts with ReportLog.
            Assert.Contains("name=\"myfile\"; filename=\"ReportLog", upload.Body);
            // The zip holds the report folder (its entries are named in the clear).
            Assert.Contains("ReportLog" + problemTime.ToString("yyyy-MM-dd-HH-mm-ss-fff") + "/AgoraLogs/", upload.Body);
            var sent = _server.Requests.Last();
            Assert.Equal("POST /api/logs/upload", sent.Method + " " + sent.Path);
            Assert.Equal("file-1", (string)JObject.Parse(sent.Body)["fileId"]);
            // The report keeps its IsIncludeFile flag next to the id of the uploaded archive.
            Assert.True((bool)JObject.Parse(sent.Body)["IsIncludeFile"]);
        }

        [Fact]
        public async Task InstalledMsiAsksItsUpdaterAboutTheFeedOnTheHostAndOffersTheUpdate()
        {
            // The updater the installer puts beside the app, here one that records its arguments and finds an update.
            var updater = Path.Combine(BaseGlobalVariables.Instance.AssemblyDirectoryPath, "DorriVoUpdater.exe");
            // A shell script stands in the updater's place. It appends the arguments it receives
            // to a file named after itself plus ".args", so the test can read what the model
            // passed.
            File.WriteAllText(updater, "#!/bin/sh\necho \"$@\" >> \"$0.args\"\n");
            // Without the execute bit the process start fails and the check never reports an
            // update.
            Process.Start("chmod", "+x \"" + updater + "\"").WaitForExit();
            // The updater's feed URL is built from HostName, so the host here decides the address
            // asserted below.
            AppConfigSettings.HostName = "127.0.0.1:" + new Uri(_server.Url).Port;
            // These globals are set before VersionCheck runs, and Dispose resets each of them.
            BaseGlobalVariables.Instance.MsiInstalled = true;
            BaseGlobalVariables.Instance.NORVITROLogin = true;
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me" };
            BaseGlobalVariables.Instance.AppConfig = new AppConfig();
            var model = new MsiUpdateModel();
            var checkedUpdate = new TaskCompletionSource<bool>();
            // TrySetResult keeps a second raising of the event from throwing.
            model.OnUpdateCheckCompleted += () => checkedUpdate.TrySetResult(model.UpdateAvailable);
            try
            {
                model.VersionCheck();

                // WhenAny returns whichever task finishes first. If the check has not completed
                // within 20 seconds, the delay wins and the test fails instead of hanging.
                Assert.Same(checkedUpdate.Task, await Task.WhenAny(checkedUpdate.Task, Task.Delay(20000)));
                // Result does not block here, because the task has already completed.
                Assert.True(checkedUpdate.Task.Result);
                // Contains is used because the script appends, so the args file may hold more than
                // this one run.
                Assert.Contains("/justcheck -url https://" + AppConfigSettings.HostName + "/download/windows/updates/enterprise/dorrivoupdater.ini",
                    File.ReadAllText(updater + ".args"));
            }
            finally
            {
                File.Delete(updater);
                File.Delete(updater + ".args");
            }
        }

        [Fact]
        public async Task FeedbackRatingAndReasonsArePosted()
        {
            // As FeedbackViewModel's Submit builds it from the stars and the reasons picked.
            var feedback = new Feedback { client = "Windows", star = 3, reason = new Dictionary<string, string> { ["audio"] = "Audio issue" } };

            // A success only needs no error. The recorded body is checked below.
            Assert.False((await new ConferenceService(_client).PostFeedback(feedback, "Feedback", "Submit")).HasError);

            var request = _server.Requests.Single();
            Assert.Equal("POST /api/feedback/capture", request.Method + " " + request.Path);
            Assert.Equal(3, (int)JObject.Parse(request.Body)["star"]);
            // The reasons are posted as a nested object keyed by reason id, not as a list.
            Assert.Equal("Audio issue", (string)JObject.Parse(request.Body)["reason"]["audio"]);
        }

        [Fact]
        public async Task ProfilePhotoIsUploadedWithTheTokenAsAPngFile()
        {
            // The file's text must appear verbatim in the multipart body, which shows the bytes
            // are sent without re-encoding.
            var photo = Path.GetTempFileName();
            File.WriteAllText(photo, "png-bytes");
            try
            {
                // As CropProfilePicViewModel's save uploads the cropped ProfilePic.png.
                Assert.True((await new ProfileService(_client, new Mock<IServiceUtility>().Object).UploadProfilePic(photo, "profilePic.png")).Data);
            }
            finally
            {
                File.Delete(photo);
            }

            var upload = _server.Requests.Single();
            Assert.Equal("POST /api/my_profile/uploadPic", upload.Method + " " + upload.Path);
            // The constructor's token is sent as the raw Authorization value.
            Assert.Equal("access-1", upload.Authorization);
            // The second argument to UploadProfilePic becomes the part's name.
            Assert.Contains("name=\"profilePic.png\"", upload.Body);
            Assert.Contains("Content-Type: image/png", upload.Body);
            Assert.Contains("png-bytes", upload.Body);
        }

        [Fact]
        public async Task WhatsAppNotificationsAreKeptOnOnlyOnceTheServerTakesThem()
        {
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me" };
            var dialogs = new Mock<IDialogService>();
            // The first reply accepts turning the notifications on. The second refuses turning
            // them off, and its message is what the user should see.
            _server.Reply(200, "{}").Reply(400, "{\"message\":\"Number not verified\"}");
            var model = new DorriVo.ModelLayer.Login.NotificationsModel(dialogs.Object, new DorriVo.Services.Login.NotificationsService(_client));

            // As the settings' WhatsApp box turns the notifications on, then off.
            Assert.False((await model.SubscribeToWhatsappNotifications(true)).HasError);
            // The profile flag changes only after the server has answered with success.
            Assert.True(BaseGlobalVariables.Instance.UserProfile.whatsappNotification.enabled);
            // A 400 reply comes back as a result with HasError set.
            Assert.True((await model.SubscribeToWhatsappNotifications(false)).HasError);

            var first = _server.Requests.First();
            Assert.Equal("POST /api/profile/whatsapp", first.Method + " " + first.Path);
            Assert.True((bool)JObject.Parse(first.Body)["enabled"]);
            // Refused: the profile keeps them on and the user is told why.
            Assert.True(BaseGlobalVariables.Instance.UserProfile.whatsappNotification.enabled);
            // The dialog text is the server's message, and it is shown once.
            dialogs.Verify(d => d.ShowOkDialog("Number not verified", It.IsAny<string>(), It.IsAny<bool>(), It.IsAny<string>()), Times.Once);
        }

        [Fact]
        public async Task EmailNotificationsTurnedOnAreReadBackFromTheProfile()
        {
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me" };
            var model = new DorriVo.ModelLayer.Login.NotificationsModel(Mock.Of<IDialogService>(), new DorriVo.Services.Login.NotificationsService(_client));

            // As the settings' Email box sends the choice; the next open ticks it from the profile.
            Assert.True((await model.EnableNotifications("email", true)).Data);

            // Single shows that one request was sent, and it carries the chosen type.
            Assert.Equal("email", (string)JObject.Parse(_server.Requests.Single().Body)["notificationType"]);
            // The flag is a nullable bool. Assert.True fails if notifications were never set in
            // the profile.
            Assert.True(BaseGlobalVariables.Instance.UserProfile.notifications?.enabledOnEmail);
        }

        [Fact]
        public async Task VoucherIsFetchedForTheBannerAndItsOpeningCounted()
        {
            _server.Reply(200, "{\"couponCode\":\"SAVE20\",\"description\":\"20% off\",\"expiryDate\":\"2030-01-31\"}");
            var service = new ProfileService(_client, new Mock<IServiceUtility>().Object);

            // As the home page fetches the voucher, and RewardedVoucherViewModel counts its detail's opening.
            await service.GetVoucherDetails();
            var voucher = BaseGlobalVariables.Instance.VoucherDetails;
            // The voucher is read from the global that GetVoucherDetails filled. If it were null,
            // this line would throw.
            Assert.True((await service.UpdateVoucherMetrics(new VouchersMetricsModel { couponCode = voucher.couponCode, clickedVoucher = true })).Data);

            // The first request is the voucher fetch and the last one is the metric post.
            Assert.Equal("GET /api/my_profile/voucher", _server.Requests.First().Method + " " + _server.Requests.First().Path);
            var metric = _server.Requests.Last();
            Assert.Equal("POST /api/vouchers/metrics", metric.Method + " " + metric.Path);
            Assert.Equal("SAVE20", (string)JObject.Parse(metric.Body)["couponCode"]);
            Assert.True((bool)JObject.Parse(metric.Body)["clickedVoucher"]);
            // The copy flag, left unset, is still sent, and it is sent as false.
            Assert.False((bool)JObject.Parse(metric.Body)["clickedCopyCouponCode"]);
        }

        [Fact]
        public async Task SettingsChosenOnTheSettingsScreenAreReadBackAtTheNextLaunch()
        {
            SimpleIoc.Default.Register(() => Mock.Of<IGenericPubnubService>());
            var serviceUtility = new ServiceUtility(Mock.Of<IDialogService>(), Mock.Of<IConferenceService>(), Mock.Of<IConfigService>(),
                Mock.Of<ISocketService>(), Mock.Of<IReportProblemService>(), new StorageService(), _client);
            var settings = BaseGlobalVariables.Instance;
            var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(localAppData);
            // The profile file lives in LocalApplicationData and is named from the environment
            // plus "Profile13". Any existing copy is kept as bytes so the finally block can put it
            // back.
            var profileFile = Path.Combine(localAppData, AppConfigSettings.Env + "Profile13");
            var realProfile = File.Exists(profileFile) ? File.ReadAllBytes(profileFile) : null;
            // These culture settings are process-wide. ReadUserProfile changes them, so they are
            // captured here and restored in the finally block.
            var cultures = new[] { CultureInfo.CurrentUICulture, CultureInfo.DefaultThreadCurrentCulture,
                CultureInfo.DefaultThreadCurrentUICulture, DorriVo.Common.Properties.Resources.Culture };
            var uiCulture = settings.UiCulture;
            // Each switch is set opposite to the value Dispose leaves it at. A successful
            // read-back can then be told apart from the defaults.
            settings.IsShowConnectedTime = settings.MaximiseCallScreen = settings.IsMuteMicrophoneEnabled = settings.IsAddAppStartUp = true;
            settings.IsNoiseReductionChecked = false;
            settings.DorriVoTune = DorriVo.Common.Properties.Resources.strSilent;
            try
            {
                // As SettingsViewModel's close saves them and App.OnStartup reads them.
                await serviceUtility.SaveLocalFile();
                // The values in memory are overwritten after saving, so only ReadUserProfile can
                // bring the saved ones back.
                settings.IsShowConnectedTime = settings.MaximiseCallScreen = settings.IsMuteMicrophoneEnabled = settings.IsAddAppStartUp = false;
                settings.IsNoiseReductionChecked = true;
                settings.DorriVoTune = null;
                ServiceUtility.ReadUserProfile();
            }
            finally
            {
                // A profile this machine already had is put back, and the language ReadUserProfile
                // set on the process is undone.
                if (realProfile == null) File.Delete(profileFile); else File.WriteAllBytes(profileFile, realProfile);
                CultureInfo.CurrentUICulture = cultures[0];
                CultureInfo.DefaultThreadCurrentCulture = cultures[1];
                CultureInfo.DefaultThreadCurrentUICulture = cultures[2];
                DorriVo.Common.Properties.Resources.Culture = cultures[3];
                settings.UiCulture = uiCulture;
            }

            // The array order pairs each expected value with the setting in the same position.
            // Noise reduction must come back as false.
            Assert.Equal(new[] { true, true, true, true, false }, new[] { settings.IsShowConnectedTime, settings.MaximiseCallScreen,
                settings.IsMuteMicrophoneEnabled, settings.IsAddAppStartUp, settings.IsNoiseReductionChecked });
            Assert.Equal(DorriVo.Common.Properties.Resources.strSilent, settings.DorriVoTune);
        }

        [Fact]
        public async Task MeetingPreferencesSaveThePinAndTheOwnRoomsOptions()
        {
            // The dorrivoId matches the room id passed to SaveAdvancedMeetingsOptions below.
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me", dorrivoId = "1234567890" };
            var service = new ProfileService(_client, new Mock<IServiceUtility>().Object);

            // As SettingsViewModel's save sends the room PIN, then the options for the user's own room.
            Assert.True((await service.SaveRoomPreferences(true, "Ab1xy")).Data);
            // Options left unset keep their defaults in the object that is sent.
            var options = new AdvancedMeetingOptions { participantAudio = false, waitingRoom = true, hostVideo = true };
            Assert.True((await service.SaveAdvancedMeetingsOptions(options, "1234567890")).Data);

            // The first request carries the PIN and the last one carries the room options.
            var pin = _server.Requests.First();
            Assert.Equal("PUT /api/user/personalroompreferences", pin.Method + " " + pin.Path);
            Assert.Equal("Ab1xy", (string)JObject.Parse(pin.Body)["roomPIN"]);
            var saved = _server.Requests.Last();
            Assert.Equal("PUT /api/user/meetingpreferences", saved.Method + " " + saved.Path);
            Assert.True((bool)JObject.Parse(saved.Body)["waitingRoom"]);
            // The false participantAudio must be present in the body as false, not omitted.
            Assert.False((bool)JObject.Parse(saved.Body)["participantAudio"]);
        }
    }
}
