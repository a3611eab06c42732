/*
 * Runs the contacts-side models and services against the test backend and checks the method, path
 * and body of every request, along with what each call returns or stores in the global lists. The
 * constructor points the base endpoint at the test server and sets the token and user id. Dispose
 * clears every global value the tests write, because these values are process-wide and would
 * otherwise leak into later tests. Each test queues its replies on the server in the order the
 * requests are sent. Requests without a queued reply get whatever the server answers by default.
 */
using NORVITRO.Services.Tests;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.RequestModels;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// The contacts screens' jobs against the test backend: starring a contact, creating a group,
    /// dialling a VC room from a call, the rooms and recent calls lists and the search. "UnitTest"
    /// is the name the DTOs take without drawing initials, whose brushes need WPF.
    /// </summary>
    public class ContactsModelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test has its own server and client,
        /// and Dispose closes both.
        /// </summary>
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        /// <summary>
        /// Both are loose mocks. Only InviteVC's refusal dialog is verified on the dialog service.
        /// </summary>
        private readonly Mock<IDialogService> _dialogService = new Mock<IDialogService>();
        private readonly Mock<IServiceUtility> _serviceUtility = new Mock<IServiceUtility>();

        public ContactsModelTests()
        {
            // The endpoint ends in api/, so a model path such as favourites/star arrives at the
            // server as /api/favourites/star.
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            // The signed-in user's id. Group members with this id are expected to be dropped from
            // the group request bodies.
            DorriVoConstant.Uid = "me";
        }

        public void Dispose()
        {
            // These resets undo what the tests set, for example AllVCsList filled by the rooms
            // test and NORVITROLogin set by the search test.
            Messenger.Reset();
            BaseGlobalVariables.Instance.ResetToken();
            DorriVoConstant.Uid = null;
            BaseGlobalVariables.Instance.NORVITROLogin = false;
            BaseGlobalVariables.Instance.GlobalSearchResponse = null;
            BaseGlobalVariables.Instance.HistoryId = null;
            BaseGlobalVariables.Instance.AllFavouriteList = null;
            BaseGlobalVariables.Instance.AllVCsList = null;
            BaseGlobalVariables.Instance.AllUsersGroupModelList = null;
            // A chained assignment that nulls both user lists.
            BaseGlobalVariables.Instance.AllUserNodeList = BaseGlobalVariables.Instance.AllPhoneContactList = null;
            BaseGlobalVariables.Instance.AppConfig = null;
            // Drops the container registrations made by the sign-out test.
            SimpleIoc.Default.Reset();
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task StarringAContactPostsItsIdAndUnstarringDeletesItsFavourite()
        {
            // A refusal, as the starred reply's DTO can't be read where WPF is absent.
            _server.Reply(409, "{\"errors\":\"Already starred\"}");
            // Only the star request has a reply queued. The delete request has none, and the test
            // still expects it to come back without an error.
            var model = new FavouriteModel(new FavouriteService(_client));

            // STAR lowercased gives star, which becomes the last segment of the POST path
            // /api/favourites/star.
            var starred = await model.CreateFavourite("u-2", FavouritesResourceType.STAR.ToString().ToLower(), null, null);
            // SingleCall picks the singlecall segment of the DELETE path, and FabId is sent as the
            // body's resourceId.
            var unstarred = await model.RemoveFavourite(new FavouriteDto { FabId = "fav-9", SingleCall = true }, null, null);

            var requests = _server.Requests.ToArray();
            // The errors text of the 409 reply becomes the result's Message.
            Assert.Equal("Already starred", starred.Message);
            Assert.False(unstarred.HasError);
            Assert.Equal("POST /api/favourites/star", requests[0].Method + " " + requests[0].Path);
            Assert.Equal("u-2", (string)JObject.Parse(requests[0].Body)["resourceId"]);
            Assert.Equal("DELETE /api/favourites/singlecall", requests[1].Method + " " + requests[1].Path);
            Assert.Equal("fav-9", (string)JObject.Parse(requests[1].Body)["resourceId"]);
        }

        [Fact]
        public async Task StarredListIsReadFromTheServerForTheRecentsPage()
        {
            _server.Reply(200, "{\"contacts\":[{\"fabId\":\"fav-2\"}],\"groups\":[],\"vcs\":[]}");

            await new FavouriteModel(new FavouriteService(_client)).LoadFavouriteList();

            Assert.Equal("GET /api/favourites/getallfavourites", _server.Requests.Single().Method + " " + _server.Requests.Single().Path);
            // LoadFavouriteList keeps the parsed lists in AllFavouriteList instead of returning
            // them.
            Assert.Equal("fav-2", BaseGlobalVariables.Instance.AllFavouriteList.contacts.Single().fabId);
        }

        [Fact]
        public async Task NewGroupNeedsTwoOthersAndIsCreatedWithoutItsOwner()
        {
            _server.Reply(200, "{\"_id\":\"g-1\",\"title\":\"UnitTest\"}");
            var model = new GroupsModel(_dialogService.Object, new GroupsService(_client), new Mock<IGlobalSearchModel>().Object, _serviceUtility.Object);
            CallUserDto Member(string id) => new CallUserDto { UserId = id };

            // With one other member, u-2, the group falls short of two others. The call is refused
            // with the resource message before any request is sent.
            var refused = await model.CreateOrEditGroupDetails(new UserGroupDto { Title = "UnitTest", Members = new List<CallUserDto> { Member("u-2") } }, false);
            Assert.Equal(Resources.CreateGroupsSelectedMembersMsg, refused.Message);
            Assert.Empty(_server.Requests);

            // Three members including me pass the check. The owner is then removed, so the POST
            // body lists only u-2 and u-3.
            var created = await model.CreateOrEditGroupDetails(new UserGroupDto { Title = "UnitTest", Members = new List<CallUserDto> { Member("me"), Member("u-2"), Member("u-3") } }, false);

            var request = _server.Requests.Single();
            Assert.Equal("POST /api/groups/", request.Method + " " + request.Path);
            Assert.Equal(new[] { "u-2", "u-3" }, JObject.Parse(request.Body)["members"].ToObject<string[]>());
            // The created group's id comes from the reply's _id.
            Assert.Equal("g-1", created.Data._id);
        }

        [Fact]
        public async Task EditedGroupIsSavedUnderItsIdAndDeleteAndLeaveGoToTheirOwnRequests()
        {
            var model = new GroupsModel(_dialogService.Object, new GroupsService(_client), new Mock<IGlobalSearchModel>().Object, _serviceUtility.Object);
            CallUserDto Member(string id) => new CallUserDto { UserId = id };
            // The body DeleteChannelViewModel sends for both.
            var group = new JObject { new JProperty("group_id", "g-1") }.ToString();

            // Setting Id turns the same call into an edit: a PUT to /api/groups/ with group_id
            // taken from Id. None of these three requests has a reply queued.
            await model.CreateOrEditGroupDetails(new UserGroupDto { Id = "g-1", Title = "UnitTest", Members = new List<CallUserDto> { Member("me"), Member("u-2"), Member("u-3") } }, false);
            // The endpoint constant chooses the request. DeleteGroupEndPoint gives POST
            // /api/groups/delete/ and LeaveGroupEndPoint gives PUT /api/groups/leave, and both are
            // expected to return Data true.
            Assert.True((await model.DeleteGroupNodeAPI(group, Constants.DeleteGroupEndPoint, null, null)).Data);
            Assert.True((await model.DeleteGroupNodeAPI(group, Constants.LeaveGroupEndPoint, null, null)).Data);

            var requests = _server.Requests.ToArray();
            Assert.Equal(new[] { "PUT /api/groups/", "POST /api/groups/delete/", "PUT /api/groups/leave" }, requests.Select(r => r.Method + " " + r.Path));
            var edit = JObject.Parse(requests[0].Body);
            Assert.Equal("g-1", (string)edit["group_id"]);
            Assert.Equal(new[] { "u-2", "u-3" }, edit["members"].ToObject<string[]>());
            Assert.Equal("g-1", (string)JObject.Parse(requests[2].Body)["group_id"]);
        }

        [Fact]
        public async Task InteroperableVtcJoinsTheCallByConferenceIdAndARefusalKeepsTheServersText()
        {
            BaseGlobalVariables.Instance.HistoryId = "h-3";
            // The first join is answered with 200 and the second with a 400 carrying an errors
            // text.
            _server.Reply(200, "{}").Reply(400, "{\"errors\":\"Unknown conference\"}");
            var service = new ConferenceService(_client);

            // The conference id is sent as the string given, as confId, together with the global
            // HistoryId.
            var joined = await service.InsideCallInviteVC("81234");
            var refused = await service.InsideCallInviteVC("81234");

            var request = _server.Requests.First();
            Assert.Equal("POST /api/externalmeetings/teams/join", request.Method + " " + request.Path);
            Assert.Equal(new[] { "h-3", "81234" }, new[] { (string)JObject.Parse(request.Body)["historyId"], (string)JObject.Parse(request.Body)["confId"] });
            // Data holds the HTTP response itself for both outcomes, so the caller reads the
            // status and the body.
            Assert.Equal(HttpStatusCode.OK, joined.Data.StatusCode);
            // What AddInteroperabilityVtcViewModel shows in its message popup.
            Assert.Equal("Unknown conference", CommonUtility.GetErrorMessage(await refused.Data.Content.ReadAsStringAsync()));
        }

        [Fact]
        public async Task DiallingARoomSendsItsAddressAndARefusalIsShown()
        {
            // The VC service is a mock here, so only the ConferenceService sends requests to the
            // test server.
            var model = new VCModel(_dialogService.Object, new Mock<IGlobalSearchModel>().Object, new Mock<IVCService>().Object,
                new Mock<IConfigService>().Object, new ConferenceService(_client), _serviceUtility.Object);
            // A fresh invite is built for each call, so both calls start from the same values.
            VCInviteDtl Dial() => new VCInviteDtl
            {
                roomID = "9", vcIds = new List<string>(), manualIps = new List<ManualIps> { new ManualIps { type = "SIP", ipaddress = "10.0.0.5" } }
            };
            _server.Reply(200, "{}").Reply(400, "{\"errors\":\"Room is busy\"}");

            // InviteVC returns true for the 200 reply and false for the 400.
            Assert.True(await model.InviteVC(Dial(), _dialogService.Object));
            Assert.False(await model.InviteVC(Dial(), _dialogService.Object));

            var dial = _server.Requests.First();
            Assert.Equal("POST /api/vc/invite/", dial.Method + " " + dial.Path);
            Assert.Equal("9", (string)JObject.Parse(dial.Body)["roomID"]);
            Assert.Equal("10.0.0.5", (string)JObject.Parse(dial.Body)["manualIps"][0]["ipaddress"]);
            // The refusal's errors text is shown once in an OK dialog.
            _dialogService.Verify(d => d.ShowOkDialog("Room is busy", It.IsAny<string>(), true, ""), Times.Once());
        }

        [Fact]
        public async Task SearchReturnsTheRoomsFoundAndAnUnknownEmailIsLookedUpInTheDirectory()
        {
            BaseGlobalVariables.Instance.NORVITROLogin = true;
            // Only the first search has a reply queued.
            _server.Reply(200, "{\"vcs\":[{\"_id\":\"vc-1\",\"name\":\"UnitTest\",\"ipaddress\":\"10.0.0.5\"}]}");
            var model = new GlobalSearchModel(new GlobalSearchService(_client), _dialogService.Object, new Mock<ISocketService>().Object, _serviceUtility.Object);

            // The type argument is added as type=vcs after a fixed limit of 50 and offset of 0.
            var found = await model.GlobalSearch("board", "vcs");
            // With no type, the query has no type parameter. Because the keyword is an email
            // address, the expected paths show a follow-up contacts search with the same keyword,
            // offset 0 and limit 20.
            await model.GlobalSearch("asha@example.com");

            Assert.Equal("10.0.0.5", found.VCS.Single().Ipaddress);
            Assert.Equal(new[] { "/api/search/v1?limit=50&offset=0&keyword=board&type=vcs", "/api/search/v1?limit=50&offset=0&keyword=asha@example.com",
                "/api/contacts/search?keyword=asha@example.com&offset=0&limit=20" }, _server.Requests.Select(r => r.Path));
        }

        [Fact]
        public async Task RoomsListIsReadFromTheServerAndKeptForTheContactsTab()
        {
            // This list reply uses the key vc, not the vcs key of the search reply.
            _server.Reply(200, "{\"vc\":[{\"_id\":\"vc-1\",\"name\":\"UnitTest\",\"ipaddress\":\"10.0.0.5\"}],\"totalCount\":1}");
            var search = new GlobalSearchModel(new GlobalSearchService(_client), _dialogService.Object, new Mock<ISocketService>().Object, _serviceUtility.Object);
            var model = new VCModel(_dialogService.Object, search, new VCService(_client), new Mock<IConfigService>().Object, new ConferenceService(_client), _serviceUtility.Object);

            // LoadVCRooms both returns the rooms and stores them in AllVCsList.
            var rooms = await model.LoadVCRooms();

            // The first page asks for 100 rooms at offset 0.
            Assert.Equal("GET /api/vc?limit=100&offset=0", _server.Requests.Single().Method + " " + _server.Requests.Single().Path);
            Assert.Equal("10.0.0.5", rooms.Single().Ipaddress);
            // What the Contacts tab's VC rooms list is filled from.
            Assert.Equal("vc-1", BaseGlobalVariables.Instance.AllVCsList.Single().Id);
        }

        [Fact]
        public async Task SignOutForgetsTheUsersContactsGroupsAndRoomsSoTheNextUserLoadsTheirOwn()
        {
            // Registered in the shared container before ServiceUtility is built; Dispose resets
            // the container.
            SimpleIoc.Default.Register(() => Mock.Of<IGenericPubnubService>());
            var serviceUtility = new ServiceUtility(_dialogService.Object, Mock.Of<IConferenceService>(), Mock.Of<IConfigService>(), Mock.Of<ISocketService>(),
                Mock.Of<IReportProblemService>(), Mock.Of<IStorageService>(), _client);
            var search = Mock.Of<IGlobalSearchModel>();
            // The three models are only constructed, never kept or called. The test still expects
            // their lists to be cleared by ResetValues.
            new ContactsModel(_dialogService.Object, new ContactService(_client), search, Mock.Of<ISocketService>(), serviceUtility);
            new GroupsModel(_dialogService.Object, new GroupsService(_client), search, serviceUtility);
            new VCModel(_dialogService.Object, search, new VCService(_client), Mock.Of<IConfigService>(), new ConferenceService(_client), serviceUtility);
            // What the contacts tab's loads keep for the signed-in user, and serve from while these hold anything.
            BaseGlobalVariables.Instance.AllUserNodeList = new ObservableCollection<UserNodeDto> { new UserNodeDto { Id = "u-1" } };
            BaseGlobalVariables.Instance.AllPhoneContactList = new ObservableCollection<UserNodeDto> { new UserNodeDto { Id = "u-1" } };
            BaseGlobalVariables.Instance.AllUsersGroupModelList = new List<UserGroupDto> { new UserGroupDto { Id = "g-1" } };
            BaseGlobalVariables.Instance.AllVCsList = new List<VcRoomNodesDto> { new VcRoomNodesDto { Id = "vc-1" } };

            // As LoginModel.LogOutAsync signs out.
            await serviceUtility.ResetValues();

            // After the reset, the user and room lists are expected to be empty collections, while
            // the groups list is expected to be null, hence the different assertions.
            Assert.Empty(BaseGlobalVariables.Instance.AllUserNodeList);
            Assert.Empty(BaseGlobalVariables.Instance.AllPhoneContactList);
            Assert.Null(BaseGlobalVariables.Instance.AllUsersGroupModelList);
            Assert.Empty(BaseGlobalVariables.Instance.AllVCsList);
        }

        [Fact]
        public async Task ScrollingToTheEndAsksForTheNextHundredPeopleAndRooms()
        {
            // Page 0 comes with the Contacts tab; its first scroll to the end asks for page 1.
            _server.Reply(200, "{\"contacts\":[],\"moreAvailable\":false}")
                .Reply(200, "{\"vc\":[{\"_id\":\"vc-101\",\"name\":\"UnitTest\"}],\"moreAvailable\":false}");
            var search = new GlobalSearchModel(new GlobalSearchService(_client), _dialogService.Object, new Mock<ISocketService>().Object, _serviceUtility.Object);
            var people = new ContactsModel(_dialogService.Object, new ContactService(_client), search, new Mock<ISocketService>().Object, _serviceUtility.Object);
            var rooms = new VCModel(_dialogService.Object, search, new VCService(_client), new Mock<IConfigService>().Object, new ConferenceService(_client), _serviceUtility.Object);

            // Page 1 at 100 per page gives offset 100, as the expected paths show.
            await people.GetMorePeopleFromNodeAPI(1);
            var nextRooms = await rooms.GetMoreVcRoomFromNodeAPI(1);

            Assert.Equal(new[] { "GET /api/contacts?limit=100&offset=100", "GET /api/vc?limit=100&offset=100" }, _server.Requests.Select(r => r.Method + " " + r.Path));
            // What the tab appends to its rooms list; the flags stop further loads.
            Assert.Equal("vc-101", nextRooms.Single().Id);
            // Both replies say moreAvailable is false, which turns off both models' flags.
            Assert.False(people.IsMorePeopleAvailable);
            Assert.False(rooms.IsMoreVcRoomAvailable);
        }

        [Fact]
        public async Task RecentCallsAreReadAPageAtATimeWithWhatCallingBackNeeds()
        {
            _server.Reply(200, "{\"callHistory\":[{\"userId\":\"u-2\",\"groupId\":\"g-1\",\"members\":[{\"userId\":\"me\"},{\"userId\":\"u-3\"}]}]}");
            var model = new ContactsModel(_dialogService.Object, new ContactService(_client), new Mock<IGlobalSearchModel>().Object, new Mock<ISocketService>().Object, _serviceUtility.Object);

            // The list built from it draws pictures, which needs WPF; the call back reads these.
            var call = (await model.GetRecentCallHistoryAsync("21", "40")).callHistory.Single();

            // The offset and limit strings are sent as given. The two call categories are joined
            // with a comma, which shows up encoded as %2C.
            Assert.Equal("GET /api/calls?callCategory=one_to_one_call%2Cgroup_call&offset=21&limit=40", _server.Requests.Single().Method + " " + _server.Requests.Single().Path);
            // members keeps the reply's order, me included, so index 1 is u-3.
            Assert.Equal(new[] { "g-1", "u-3" }, new[] { call.groupId, call.members[1].userId });
        }
    }
}
