/*
 * Each test gets a fresh local TestServer. It queues the backend's replies, drives ChatModel or
 * ChatService against it, and then checks the recorded requests (method, path with its paging
 * query, JSON body) alongside what the model returns. The constructor sets static state that the
 * model and services read: the endpoint, the access token and the signed-in profile. Dispose
 * clears that state and the messenger's registrations again. ParseResult is mocked to pass a
 * reply's data straight through, and the other collaborators are bare mocks unless a test builds
 * its own model.
 */
using NORVITRO.Services.Tests;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Structs;
using DorriVo.ModelLayer.Chat;
using DorriVo.ModelLayer.Chat.Interfaces;
using GalaSoft.MvvmLight.Messaging;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// Chat as the chat views use it against the test backend: the recent chats' pages, a thread's
    /// history and marking it read, the in-call chat's thread, a chat with several people, inviting
    /// others into a group's chat, and the data-protection rule on attachments.
    /// </summary>
    public class ChatModelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test has its own port, reply queue and
        /// request log, and request indexes start at zero.
        /// </summary>
        private readonly TestServer _server = new TestServer();
        /// <summary>
        /// This one client is shared by every service built here, including the GroupsService in
        /// the invite test, and is disposed with the instance.
        /// </summary>
        private readonly RestClient _client = new RestClient();
        /// <summary>
        /// Only the ChatThread overload is set up here; a test whose model parses another reply
        /// type adds its own setup, as the join-notice test does.
        /// </summary>
        private readonly Mock<IServiceUtility> _serviceUtility = new Mock<IServiceUtility>();
        private readonly ChatModel _model;

        public ChatModelTests()
        {
            // The trailing "api/" is why every asserted path starts with /api/.
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            // "me" is the current user the tests rely on: the unread recipient in the mark-read
            // test, the only admin in the multi-party test, and the member dropped from the invite
            // test's group. "tenant-a" differs from the attachment test's "tenant-b".
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me", tenantId = "tenant-a" };
            // A reply without error hands on its data, as ServiceUtility.ParseResult does.
            _serviceUtility.Setup(s => s.ParseResult(It.IsAny<ServiceResult<ChatThread>>(), It.IsAny<IDialogService>(), It.IsAny<bool>()))
                .Returns((ServiceResult<ChatThread> r, IDialogService d, bool p) => Task.FromResult(r.Data));
            // Groups are a bare mock here, so only the invite test, which builds its own model
            // with a real GroupsService, sends group requests.
            _model = new ChatModel(new ChatService(_client), new Mock<IDialogService>().Object, new Mock<ITaltalixCloudService>().Object,
                new Mock<ITaltalixCloudLoginModel>().Object, _serviceUtility.Object, new Mock<IAttachmentModel>().Object,
                new Mock<IGroupsService>().Object);
        }

        public void Dispose()
        {
            // Drops registrations such as the mark-read test's listener, so a later test's message
            // can't reach a handler from an earlier one.
            Messenger.Reset();
            // These statics outlive the instance, so every one a test or the constructor sets is
            // put back to null here.
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.AppConfig = null;
            BaseGlobalVariables.Instance.AllChatMessagesModelList = null;
            BaseGlobalVariables.Instance.RoomDetails = null;
            DorriVoConstant.Accesstoken = null;
            // The client goes first, before the server it talks to is closed.
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task OpenedThreadMarksTheUnreadMessageAndRefreshesTheChatList()
        {
            // Filled in by the messenger callback, so it stays null unless the model sends a chat
            // notification.
            NotificationMessageForChat notice = null;
            Messenger.Default.Register<NotificationMessageForChat>(this, n => notice = n);
            var messages = new List<Message>
            {
                new Message { _id = "m-1", recipients = new List<Recipient> { new Recipient { userId = "me", unread = false } } },
                new Message { _id = "m-2", recipients = new List<Recipient> { new Recipient { userId = "me", unread = true } } }
            };

            // Only m-2 has "me" as an unread recipient, so ids comes back as ["m-2"], which is
            // what the markread body is checked for.
            var ids = _model.GetMessageIdsListForMarkRead(messages, new List<string>());
            // The asserts show two requests in order: the markread POST, then a refetch of history
            // page 0. With a page size of 10, page 0 gives offset=0.
            await _model.MarkAsRead(null, "t-1", ids, 0, null);

            var requests = _server.Requests.ToArray();
            // requests[0] relies on the server logging requests in arrival order, and MarkAsRead
            // is awaited, so both requests are already logged.
            Assert.Equal("POST /api/chat/thread/t-1/messages/markread?previous=read", requests[0].Method + " " + requests[0].Path);
            Assert.Equal(new[] { "m-2" }, JObject.Parse(requests[0].Body)["messageIds"].ToObject<string[]>());
            Assert.Equal("/api/chat/thread/t-1/messages?limit=10&offset=0", requests[1].Path);
            // The notice is how the chat list learns to refresh.
            Assert.Equal("ChatNotification", notice.Type);
        }

        [Fact]
        public async Task RecentChatsArriveAPageOfThreadsAtATime()
        {
            // The page ChatModel.LoadChatsList asks for; the list it returns is a JSON copy of the
            // thread DTOs, which Json.NET can't make where WPF is absent, so the service is read here.
            _server.Reply(200, "{\"moreAvailable\":true,\"threads\":[{\"_id\":\"t-1\",\"context\":\"u-2\",\"members\":[{\"_id\":\"u-2\"}]}]}");

            // Thread pages hold 100, so page 1 is asked for as limit=100&offset=100.
            var page = await new ChatService(_client).GetChatThreads(1);

            Assert.Equal("GET /api/chat/thread?limit=100&offset=100", _server.Requests.Single().Method + " " + _server.Requests.Single().Path);
            Assert.True(page.Data.moreAvailable);
            Assert.Equal("u-2", page.Data.threads.Single().members.Single()._id);
        }

        [Fact]
        public async Task ThreadHistoryIsAskedForByPageAndThePageIsKeptForTheMarkReadRefetch()
        {
            // An empty page: grouping messages by day reaches WPF's CollectionViewSource.
            _server.Reply(200, "{\"totalCount\":0,\"messages\":[]}");

            // History pages hold 10, so page 1 gives offset=10, and the model keeps 1 as its
            // current page.
            await _model.GetChatHistoryByThreadId(null, new ChatRelatedDetails { ChatThreadId = "t-1" }, 1);

            Assert.Equal("/api/chat/thread/t-1/messages?limit=10&offset=10", _server.Requests.Single().Path);
            Assert.Equal(1, _model.HistoryCurrentPage);
        }

        [Fact]
        public async Task HistoryPageHoldingOnlyAJoinNoticeWithAttachmentsOffStillComesBack()
        {
            // A join notice carries only a system component; it adds no day group, so WPF isn't reached.
            _server.Reply(200, "{\"totalCount\":1,\"messages\":[{\"_id\":\"m-1\",\"type\":\"system\",\"systemComponent\":{\"message\":\"UnitTest joined\"}}]}");
            // Without this setup the ChatThreadMessageResponse result would not be passed through,
            // and the page's data would not come back as the model's result.
            _serviceUtility.Setup(s => s.ParseResult(It.IsAny<ServiceResult<ChatThreadMessageResponse>>(), It.IsAny<IDialogService>(), It.IsAny<bool>()))
                .Returns((ServiceResult<ChatThreadMessageResponse> r, IDialogService d, bool p) => Task.FromResult(r.Data));

            var history = await _model.GetChatHistoryByThreadId(null, new ChatRelatedDetails { ChatThreadId = "t-1" });

            // The total count and message list are checked against the reply's one message.
            Assert.Equal(1, history.TotalMessageCount);
            Assert.Equal("m-1", history.MessageList.Single()._id);
        }

        [Fact]
        public async Task ScrollingUpAsksForTheThreadsNextPage()
        {
            // As the chat view models' scroll to the top sends it once pages 0 and 1 are shown.
            _server.Reply(200, "{\"totalCount\":0,\"messages\":[]}");

            // historyCurrentPage 2 with a page size of 10 gives offset=20. The chat list is
            // non-empty and isScrolledToTop is true.
            await _model.ScrollMessageCommandMethod(null, new ScrollMessageCommand
                { currThreadId = "t-1", chatList = new ObservableCollection<ChatMessageDto> { new ChatMessageDto() }, historyCurrentPage = 2, isScrolledToTop = true });

            Assert.Equal("GET /api/chat/thread/t-1/messages?limit=10&offset=20", _server.Requests.Single().Method + " " + _server.Requests.Single().Path);
        }

        [Fact]
        public async Task ScrollingTheThreadListAsksForItsNextPageWhateverHistoryPageIsOpen()
        {
            _server.Reply(200, "{\"totalCount\":0,\"messages\":[]}");
            // Moves the model's history page to 3 first, so the thread-list scroll can be checked
            // against it.
            await _model.GetChatHistoryByThreadId(null, new ChatRelatedDetails { ChatThreadId = "t-1" }, 3);

            // The thread list keeps its own paging: this still asks for thread page 1
            // (offset=100), and HistoryCurrentPage stays at 3.
            await _model.ScrollThreadMethod();

            Assert.Equal("/api/chat/thread?limit=100&offset=100", _server.Requests.Last().Path);
            Assert.Equal(3, _model.HistoryCurrentPage);
        }

        [Fact]
        public async Task InCallChatThreadIsTheMeetingsThread()
        {
            // The body of the getThreadForChat request carries this id.
            BaseGlobalVariables.Instance.RoomDetails = new CallRoomDetailsModel { dorrivoId = "dv-1" };
            _server.Reply(200, "{\"_id\":\"t-9\",\"name\":\"UnitTest\",\"members\":[{\"_id\":\"u-2\",\"name\":\"UnitTest\"}]}");

            // The service is called directly and its data handed to the converter, so the test
            // checks both the request and the DTO mapping.
            var reply = await new ChatService(_client).CreateInCallChatThread();
            var thread = _model.ConvertChatThreadToChatViewModel(reply.Data);

            var request = _server.Requests.Single();
            Assert.Equal("POST /api/chat/getThreadForChat", request.Method + " " + request.Path);
            Assert.Equal("dv-1", (string)JObject.Parse(request.Body)["dorrivoId"]);
            Assert.Equal("t-9", thread.Id);
            Assert.Equal("u-2", thread.Members.Single().Id);
        }

        [Fact]
        public async Task MultiPartyChatIsCreatedWithThePickedMembersAndOpensAsTheSearchedThread()
        {
            // The reply lists the same three members that were picked; the model's result is
            // checked for the reply's thread id.
            _server.Reply(200, "{\"_id\":\"t-5\",\"name\":\"UnitTest\",\"context\":\"c-5\",\"members\":[{\"_id\":\"me\",\"name\":\"UnitTest\"},{\"_id\":\"u-2\",\"name\":\"UnitTest\"},{\"_id\":\"u-3\",\"name\":\"UnitTest\"}]}");
            // As the global search's Chat builds it from the people picked.
            var picked = new ChatThreadDto { IsGroupChat = true, Name = "UnitTest", Members = new ObservableCollection<CallUserDto>
                { new CallUserDto { Id = "me" }, new CallUserDto { Id = "u-2" }, new CallUserDto { Id = "u-3" } } };

            // The empty collection stands in for the open thread list the created thread would
            // join.
            var created = await _model.CreateNewThread(null, new CreateNewChat { model = picked, chatThreadCollection = new ObservableCollection<ChatThreadDto>() });

            var request = _server.Requests.Single();
            Assert.Equal("POST /api/chat/thread", request.Method + " " + request.Path);
            var body = JObject.Parse(request.Body);
            // Members are posted in the order they were picked, and admins holds only "me",
            // matching the profile's _id.
            Assert.Equal(new[] { "me", "u-2", "u-3" }, body["members"].ToObject<string[]>());
            Assert.Equal(new[] { "me" }, body["admins"].ToObject<string[]>());
            Assert.Equal("t-5", created.SearchedchatThread._id);
        }

        [Fact]
        public async Task InvitingOthersIntoAGroupsChatSavesTheGroupWithThemAndRefreshesTheThread()
        {
            // Built with a real GroupsService so the group save reaches the test server as a PUT.
            var chat = new ChatModel(new ChatService(_client), new Mock<IDialogService>().Object, new Mock<ITaltalixCloudService>().Object,
                new Mock<ITaltalixCloudLoginModel>().Object, _serviceUtility.Object, new Mock<IAttachmentModel>().Object,
                new GroupsService(_client));
            // The group's chat the owner has open, and the person picked in its Invite others form.
            var thread = new ChatThreadDto { Id = "t-1", Context = "g-1", Name = "UnitTest", CreatedBy = "me", Members = new ObservableCollection<CallUserDto>
                { new CallUserDto { Id = "me" }, new CallUserDto { Id = "u-2" }, new CallUserDto { Id = "u-3" } } };
            // The invited person is identified by UserId rather than Id, unlike the thread's
            // members.
            var invited = new SelectedParticipantDto { Members = new List<CallUserDto> { new CallUserDto { UserId = "u-4" } } };

            // Expected traffic is the group PUT, then a GET of thread t-1. The group's id comes
            // from the thread's Context "g-1". Its members are the thread's [me, u-2, u-3] without
            // "me", plus the invited u-4, giving [u-2, u-3, u-4].
            await chat.InstantGroupChat(null, new InstantGroupChat { selectedParticipants = invited, currentThreadId = "t-1", currentChatName = "UnitTest",
                chatThreadCollection = new ObservableCollection<ChatThreadDto> { thread }, selectedChatThread = thread });

            var requests = _server.Requests.ToArray();
            Assert.Equal(new[] { "PUT /api/groups/", "GET /api/chat/thread/t-1" }, requests.Select(r => r.Method + " " + r.Path));
            var group = JObject.Parse(requests[0].Body);
            Assert.Equal("g-1", (string)group["group_id"]);
            Assert.Equal(new[] { "u-2", "u-3", "u-4" }, group["members"].ToObject<string[]>());
        }

        [Fact]
        public async Task PrivateChatPickerWhoseParticipantsAreRefusedLeavesTheCallsListAlone()
        {
            // The in-call chat's To button: a refused member list gives no result, which the view
            // model skips, instead of one whose empty participant list it would take in.
            BaseGlobalVariables.Instance.AppConfig = new AppConfig { isPrivateChatEnabled = true };
            // The member-list request is refused with a 400.
            _server.Reply(400, "{\"message\":\"UnitTest\"}");
            // The list's "All" entry uses the thread's id.
            var list = new ObservableCollection<MemberInfo> { new MemberInfo { _id = "t-1", name = "All", participantName = "All" } };

            var picker = await _model.GetParticipantForPvtChat("t-1", list, false);

            // No RoomDetails is set in this test, and the query's dorrivoId comes out empty.
            Assert.Equal("GET /api/chat/thread/t-1/getsortedmembers?dorrivoId=", _server.Requests.Single().Method + " " + _server.Requests.Single().Path);
            Assert.Null(picker);
        }

        [Fact]
        public async Task PrivateChatPickerRefreshedWithNoOneRemovedOffersTheListsFirstEntry()
        {
            BaseGlobalVariables.Instance.AppConfig = new AppConfig { isPrivateChatEnabled = true };
            // The one sorted member, u-2, is already in the list.
            _server.Reply(200, "[{\"member\":\"u-2\",\"memberInfo\":{\"_id\":\"u-2\",\"name\":\"UnitTest\",\"lname\":\"\"}}]");
            var list = new ObservableCollection<MemberInfo> { new MemberInfo { _id = "t-1", name = "All", participantName = "All" },
                new MemberInfo { _id = "u-2", name = "UnitTest", lname = "", participantName = "UnitTest " } };

            var picker = await _model.GetParticipantForPvtChat("t-1", list, false);

            // Same, not Equal: the picker must select the list's own "All" instance, not a copy.
            Assert.Same(list[0], picker.SelectedPrivateParticipant);
        }

        [Fact]
        public void AttachmentFromAProtectedTenantElsewhereIsWithheld()
        {
            // With file data protection on, the attachment's creator "other" belongs to tenant-b
            // with isDataProtection set. The current user is in tenant-a, so the file is withheld
            // and FilePermission returns false.
            BaseGlobalVariables.Instance.AppConfig = new AppConfig { isFileDataProtectionEnabled = true };
            var members = new ObservableCollection<MemberInfo> { new MemberInfo { _id = "other", tenantId = "tenant-b", isDataProtection = true } };

            Assert.False(_model.FilePermission(true, members, new Message { createdBy = "other" }));
        }
    }
}
