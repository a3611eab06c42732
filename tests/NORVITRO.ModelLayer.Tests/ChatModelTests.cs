using NORVITRO.Services.Tests;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.ModelLayer.Chat;
using DorriVo.ModelLayer.Chat.Interfaces;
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
    /// Chat as the chat view uses it: marking an opened thread read against the test backend, and
    /// the data-protection rule on attachments.
    /// </summary>
    public class ChatModelTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        private readonly ChatModel _model;

        public ChatModelTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = "access-1";
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel { _id = "me", tenantId = "tenant-a" };
            _model = new ChatModel(new ChatService(_client), new Mock<IDialogService>().Object, new Mock<ITaltalixCloudService>().Object,
                new Mock<ITaltalixCloudLoginModel>().Object, new Mock<IServiceUtility>().Object, new Mock<IAttachmentModel>().Object,
                new Mock<IGroupsService>().Object);
        }

        public void Dispose()
        {
            Messenger.Reset();
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.AppConfig = null;
            DorriVoConstant.Accesstoken = null;
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task OpenedThreadMarksTheUnreadMessageAndRefreshesTheChatList()
        {
            NotificationMessageForChat notice = null;
            Messenger.Default.Register<NotificationMessageForChat>(this, n => notice = n);
            var messages = new List<Message>
            {
                new Message { _id = "m-1", recipients = new List<Recipient> { new Recipient { userId = "me", unread = false } } },
                new Message { _id = "m-2", recipients = new List<Recipient> { new Recipient { userId = "me", unread = true } } }
            };

            var ids = _model.GetMessageIdsListForMarkRead(messages, new List<string>());
            await _model.MarkAsRead(null, "t-1", ids, 0, null);

            var requests = _server.Requests.ToArray();
            Assert.Equal("POST /api/chat/thread/t-1/messages/markread?previous=read", requests[0].Method + " " + requests[0].Path);
            Assert.Equal(new[] { "m-2" }, JObject.Parse(requests[0].Body)["messageIds"].ToObject<string[]>());
            Assert.Equal("/api/chat/thread/t-1/messages?limit=10&offset=0", requests[1].Path);
            Assert.Equal("ChatNotification", notice.Type);
        }

        [Fact]
        public void AttachmentFromAProtectedTenantElsewhereIsWithheld()
        {
            BaseGlobalVariables.Instance.AppConfig = new AppConfig { isFileDataProtectionEnabled = true };
            var members = new ObservableCollection<MemberInfo> { new MemberInfo { _id = "other", tenantId = "tenant-b", isDataProtection = true } };

            Assert.False(_model.FilePermission(true, members, new Message { createdBy = "other" }));
        }
    }
}
