using System.Collections.Generic;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using GalaSoft.MvvmLight.Ioc;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Socket_Layer;
using WebSocket4Net;
using Xunit;

namespace NORVITRO.Services.Tests
{
    public class SocketServiceTests
    {
        private class Processor : IMessageProcesser
        {
            public readonly List<string> Messages = new List<string>();
            public void Process(string message) => Messages.Add(message);
            public void BroadcastPresenceStatus(List<ResponseUserStatus> userStatuses) { }
        }

        private class Socket : SocketService
        {
            public Socket(IRestClient restClient) : base(restClient) { }
            public void Receive(string message) => Websocket_MessageReceived(null, new MessageReceivedEventArgs(message));
            public string LastJournalId => lastJournalId;
        }

        [Fact]
        public void ServerEventsGoToTheProcessorAndMoveTheJournalMark()
        {
            var processor = new Processor();
            var client = new RestClient();
            SimpleIoc.Default.Unregister<IMessageProcesser>();
            SimpleIoc.Default.Unregister<IJournalService>();
            SimpleIoc.Default.Register<IMessageProcesser>(() => processor);
            SimpleIoc.Default.Register<IJournalService>(() => new JournalService(client));
            DorriVoConstant.Accesstoken = "token-1";
            try
            {
                var socket = new Socket(client);
                const string callEvent = "{\"event\":\"incomingCall\",\"data\":{\"journalId\":\"j-7\"}}";

                socket.Receive("{\"event\":\"login\",\"data\":{\"success\":true}}");
                socket.Receive(callEvent);
                socket.Receive("{}");

                Assert.Equal(new[] { callEvent }, processor.Messages);
                Assert.Equal("j-7", socket.LastJournalId);
            }
            finally
            {
                DorriVoConstant.Accesstoken = null;
                client.Dispose();
            }
        }
    }
}
