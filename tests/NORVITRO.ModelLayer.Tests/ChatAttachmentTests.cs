/*
 * Tests chat sending and attachment transfer against TestServer. TestServer answers queued replies
 * in order and records each request, so each test queues its replies in the same order as the
 * requests the code makes. The constructor points the static endpoints and session globals at the
 * server and builds an AttachmentModel from real ChatService and TaltalixCloudService over one
 * RestClient, with mocked dialog, utility and login parts. Dispose clears the globals, deletes the
 * temporary folder and disposes the client and server. Several tests check a 401 retry, where a
 * session refresh precedes the resend and the request hash is recomputed with the new session.
 */
using NORVITRO.Services.Tests;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.RequestModels;
using DorriVo.ModelLayer.Chat;
using DorriVo.ModelLayer.Shared;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// The chat editor's jobs against the test backend: sending a message as the chat view models
    /// post it, and the attachment's upload and download through the cloud service.
    /// </summary>
    public class ChatAttachmentTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        /// <summary>
        /// A unique temporary folder for files written and downloaded; it is deleted in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly AttachmentModel _attachments;

        public ChatAttachmentTests()
        {
            // These static endpoints send every service request to the test server.
            Constants.BaseEndPoint = _server.Url + "api/";
            Constants.UploadTejDriveCloudApiBaseUrl = _server.Url;
            DorriVoConstant.Accesstoken = "access-1";
            BaseGlobalVariables.Instance.JcId = "jc-1";
            BaseGlobalVariables.Instance.SessoinToken = "session-1";
            var login = new Mock<ITaltalixCloudLoginModel>();
            // The mocked login's token appears in the upload as "Basic auth-1".
            login.Setup(l => l.GetAuthorizationToken()).ReturnsAsync("auth-1");
            var serviceUtility = new Mock<IServiceUtility>().Object;
            _attachments = new AttachmentModel(new ChatService(_client), new Mock<IDialogService>().Object, serviceUtility,
                new TaltalixCloudService(_client, serviceUtility), login.Object);
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            DorriVoConstant.Accesstoken = null;
            BaseGlobalVariables.Instance.JcId = null;
            BaseGlobalVariables.Instance.SessoinToken = null;
            BaseGlobalVariables.Instance.AuthorizationToken = null;
            BaseGlobalVariables.Instance.UserProfile = null;
            BaseGlobalVariables.Instance.DeviceUUid = null;
            Directory.Delete(_folder, true);
            _client.Dispose();
            _server.Dispose();
        }

        [Fact]
        public async Task MessageGoesToItsThreadAndAnInCallGroupMessageToTheMeetingChat()
        {
            _server.Reply(200, "{\"_id\":\"m-9\"}");
            var chat = new ChatService(_client);
            var message = new ChatMessagePostModel { messageComponent = new MessageComponent { text = "Hello" } };

            // An in-call message without isGroup goes to the thread's messages route. The same
            // message sent with isGroup goes to getThreadForChat/postmessage.
            var sent = await chat.PostMessage(message, "t-1", isIncall: true);
            // Set between the posts, so only the second body carries dorrivoId.
            message.dorrivoId = "dv-1";
            await chat.PostMessage(message, "t-1", isIncall: true, isGroup: true);

            var requests = _server.Requests.ToArray();
            Assert.Equal("m-9", sent.Data._id);
            Assert.Equal("POST /api/chat/thread/t-1/messages", requests[0].Method + " " + requests[0].Path);
            Assert.Equal("Hello", (string)JObject.Parse(requests[0].Body)["messageComponent"]["text"]);
            Assert.Equal("/api/chat/getThreadForChat/postmessage", requests[1].Path);
            Assert.Equal("dv-1", (string)JObject.Parse(requests[1].Body)["dorrivoId"]);
        }

        [Fact]
        public async Task UploadedFileBecomesTheAttachmentTheNextMessageCarries()
        {
            var file = Path.Combine(_folder, "notes.txt");
            File.WriteAllText(file, "file body");
            // Two clock reads (not parsed: the local clock is used), then the upload's reply.
            _server.Reply(200, "{}").Reply(200, "{}")
                .Reply(201, "{\"objectKey\":\"k-1\",\"objectName\":\"notes.txt\",\"meetingFileUrl\":\"http://127.0.0.1/f/k-1\"}");

            var result = await _attachments.UploadAttachedFiles("t-1", file, "notes.txt", CancellationToken.None);

            var upload = _server.Requests.Last();
            Assert.Equal("POST /upload/files", upload.Method + " " + upload.Path);
            Assert.Equal("Basic auth-1", upload.Authorization);
            Assert.Contains("file body", upload.Body);
            Assert.True(result.IsFileUploadSucceed);
            // fileSize "9" is the byte length of "file body", nine ASCII characters.
            Assert.Equal(new[] { "k-1", "notes.txt", "http://127.0.0.1/f/k-1", "9" },
                new[] { result.Attachments.fileID, result.Attachments.fileName, result.Attachments.downloadURL, result.Attachments.fileSize });
        }

        [Fact]
        public async Task ChunkRefusedForAnExpiredSessionIsSentAgainWithItsHashKeyedByTheNewSession()
        {
            var file = Path.Combine(_folder, "big.bin");
            File.WriteAllText(file, "chunk body");
            Constants.TaltalixCloudBaseEndPoint = _server.Url;
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel();
            BaseGlobalVariables.Instance.DeviceUUid = "device-1";
            // 401 for the chunk; the refresh's clock read, encryption, login and session
            // decryption; then 200 for the chunk sent again.
            _server.Reply(401, "{}").Reply(200, "{}").Reply(200, "{\"result\":\"enc-1\"}")
                .Reply(200, "{\"authToken\":{\"accessToken\":\"a-2\",\"refreshToken\":\"r-2\",\"encSessionToken\":\"es-2\"}}")
                .Reply(200, "{\"result\":\"jc-1#session-2\"}").Reply(200, "{}");
            // The request hash is SHA-256 of "jc-1#t-1#<created date>" keyed by session-1, the
            // session set in the constructor.
            var chunk = new ChunkedFileRequestModel { filePath = file, ChatThreadId = "t-1", chunkSize = 10, transactionId = "tx-1", fileCreatedDate = 1700000000000,
                requestHash = ServiceUtility.GetStringSha256Hash("jc-1#t-1#1700000000000", "session-1") };

            await new TaltalixCloudService(_client, new Mock<IServiceUtility>().Object).ChunkedUpload(chunk, "c", "a", CancellationToken.None);

            var resent = _server.Requests.Last();
            Assert.Equal("PUT", resent.Method);
            // The resent chunk's hash is recomputed over the same text with session-2. That is the
            // part after '#' in the decrypted session reply "jc-1#session-2".
            Assert.Equal(ServiceUtility.GetStringSha256Hash("jc-1#t-1#1700000000000", "session-2"), resent.Headers["X-Request-Hash"]);
        }

        [Fact]
        public async Task ChunkAnsweredWithAGatewayErrorPageFailsTheUpload()
        {
            var file = Path.Combine(_folder, "big.bin");
            File.WriteAllText(file, "chunk body");
            // A 502 answer with an HTML body instead of JSON.
            _server.Reply(502, "<html>Bad Gateway</html>");

            var result = await new TaltalixCloudService(_client, new Mock<IServiceUtility>().Object).ChunkedUpload(
                new ChunkedFileRequestModel { filePath = file, ChatThreadId = "t-1", chunkSize = 10, transactionId = "tx-1" }, "c", "a", CancellationToken.None);

            // The call returns a result with HasError set instead of throwing.
            Assert.True(result.HasError);
        }

        [Fact]
        public async Task ShareRefusedForAnExpiredSessionIsSentAgainWithAHashKeyedByTheNewSession()
        {
            Constants.TaltalixCloudBaseEndPoint = _server.Url;
            BaseGlobalVariables.Instance.UserProfile = new UserProfileResponseNodeModel();
            BaseGlobalVariables.Instance.DeviceUUid = "device-1";
            // 401 for the share; the refresh's replies as above; a clock read; then 201.
            _server.Reply(401, "{}").Reply(200, "{}").Reply(200, "{\"result\":\"enc-1\"}")
                .Reply(200, "{\"authToken\":{\"accessToken\":\"a-2\",\"refreshToken\":\"r-2\",\"encSessionToken\":\"es-2\"}}")
                .Reply(200, "{\"result\":\"jc-1#session-2\"}").Reply(200, "{}").Reply(201, "{}");

            await new TaltalixCloudService(_client, new Mock<IServiceUtility>().Object).shareUploadedFile("k-1",
                ServiceUtility.GetStringSha256Hash("jc-1#dv-1#1700000000000", "session-1"), "dv-1", "1700000000000", "c", "a");

            var resent = _server.Requests.Last();
            // The share is resent with a fresh clock read, so the hash is rebuilt from the resent
            // request's own timestamp header and session-2.
            Assert.Equal(ServiceUtility.GetStringSha256Hash("jc-1#dv-1#" + resent.Headers["X-Current-Timestamp"], "session-2"), resent.Headers["X-Request-Hash"]);
        }

        [Fact]
        public async Task DownloadStoppedByItsTokenReportsTheFailure()
        {
            // The token is already cancelled when passed, so no download request can complete; the
            // result carries the error instead of an exception.
            var result = await new TaltalixCloudService(_client, new Mock<IServiceUtility>().Object).downloadFile(_server.Url + "f/k-1", "h", "1", "t-1", "c", "a",
                new CancellationToken(true));

            Assert.True(result.HasError);
        }

        [Fact]
        public async Task AttachmentDeletedWithA200IsASuccessWithNoError()
        {
            Constants.TaltalixCloudBaseEndPoint = _server.Url;
            BaseGlobalVariables.Instance.AuthorizationToken = "auth-1";
            BaseGlobalVariables.Instance.DeviceUUid = "device-1";
            _server.Reply(200, "{\"message\":\"moved to trash\"}");

            var result = await new TaltalixCloudService(_client, new Mock<IServiceUtility>().Object).DeleteChatAttachment(
                new FileDeleteModel { ObjectKey = "k-1", DorriVoId = "t-1", RequestHash = "h", CurrentTime = 1 }, "c", "a");

            // Deletion is a request to the meeting trash route; a 200 reply yields Data true with
            // no error.
            Assert.Equal("/nms/meeting/trash", _server.Requests.Last().Path);
            Assert.True(result.Data);
            Assert.False(result.HasError);
        }

        [Fact]
        public async Task DownloadSavesTheFileAndANameTakenAlreadyGetsANumberedCopy()
        {
            // Each download makes a clock read, then fetches the file body, so two downloads take
            // four replies.
            _server.Reply(200, "{}").Reply(200, "first").Reply(200, "{}").Reply(200, "second");

            Assert.True(await _attachments.DownloadFile(_folder, "notes.txt", _server.Url + "f/k-1", "t-1"));
            Assert.True(await _attachments.DownloadFile(_folder, "notes.txt", _server.Url + "f/k-1", "t-1"));

            Assert.Equal("/f/k-1", _server.Requests.Last().Path);
            Assert.Equal("first", File.ReadAllText(Path.Combine(_folder, "notes.txt")));
            // The second download finds "notes.txt" taken and saves as "notes(1).txt", with the
            // number placed before the extension.
            Assert.Equal("second", File.ReadAllText(Path.Combine(_folder, "notes(1).txt")));
        }

        [Fact]
        public async Task FileSavedAgainToTheSamePathHoldsOnlyTheNewBytes()
        {
            var file = Path.Combine(_folder, "thumb.png");

            await ModelUtility.SaveToLocalPath(new byte[] { 1, 2, 3 }, file);
            await ModelUtility.SaveToLocalPath(new byte[] { 4 }, file);

            // Three bytes, then one: the second write must truncate, not leave bytes 2 and 3
            // behind the 4.
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(file));
        }

        [Fact]
        public void FileInfoFromTheMenuDescribesTheMessageItNames()
        {
            var other = new ChatMessageDto { MessageInDetailList = new ObservableCollection<ChatDetailsViewModel> { new ChatDetailsViewModel { MessageId = "m-1" } } };
            var shared = new ChatMessageDto { MessageInDetailList = new ObservableCollection<ChatDetailsViewModel> {
                new ChatDetailsViewModel { MessageId = "m-2", FileName = "Notes.PDF", FileSize = "9 KB", SenderName = "Ann", Date = "1 May", Time = "10:00" } } };

            // Looks up message "m-2" across every message's detail list; the first message has no
            // such id.
            var info = _attachments.GetFileInfo(new ObservableCollection<ChatMessageDto> { other, shared }, "Team", "m-2");

            // The extension is lower-cased from the file name. FileSharedBy joins the sender,
            // "ON", the date, "At " and the time with no extra spaces.
            Assert.Equal(new[] { "Notes.PDF", "9 KB", ".pdf", "AnnON1 MayAt 10:00", "Team", "ShowAttachmentFileInfoDetails" },
                new[] { info.FileName, info.FileSize, info.FileExtension, info.FileSharedBy, info.MeetingDetails, info.PreviewType });
        }

        [Fact]
        public async Task AVideoAttachmentPreviewsAsTheStreamTheCloudHandsBack()
        {
            // A clock read (not parsed), then the transcoded stream's address.
            _server.Reply(200, "{}").Reply(200, "http://127.0.0.1/s/clip.m3u8");
            // Both links carry a "Video#" prefix ahead of the address.
            var clip = new ChatAttachmentDto { FileName = "clip.mp4", MessageId = "m-3", ImageDownloadLink = "Video#" + _server.Url + "f/k-3", ImagePreviewLink = "Video#" + _server.Url + "t/k-3" };

            var preview = await _attachments.OpenPreviewMethod(clip, _folder, "t-1", CancellationToken.None);

            // The preview fetches the preview link's address after "Video#", not the download
            // link.
            Assert.Equal("GET /t/k-3", _server.Requests.Last().Method + " " + _server.Requests.Last().Path);
            Assert.Equal(new[] { "http://127.0.0.1/s/clip.m3u8", "OpenVideoPreview" }, new[] { preview.Url, preview.PreviewType });
        }
    }
}
