/*
 * Declares the contract for a live-streaming model: editable form state (URL, key, channel name,
 * selected option, edit and dirty flags, validation text) alongside asynchronous calls that start
 * or stop, update, create, list and delete live streams. Some calls return raw HTTP responses,
 * while create/update returns a wrapped service result.
 */
using NORVITRO.Services.Models;
using DorriVo.Entities.Enums;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Webinar;
using System.Net.Http;
using System.Threading.Tasks;

namespace DorriVo.ModelLayer.Meetings.Interfaces
{
    public interface ILiveStreamingModel
    {
        string ValidationMessages { get; set; }

        bool IsLsEdit { get; set; }
        bool IsDirty { get; set; }
        string StreamingUrl { get; set; }
        string StreamingKey { get; set; }
        string ChannelName { get; set; }
        bool ShowUrlsInvalid { get; set; }
        LiveStreamingOptions SelectedLiveStreamingOption { get; set; }
        Task<HttpResponseMessage> StartStopLiveStream(string dorrivoId, string liveStreamType, bool stop = false);
        Task<HttpResponseMessage> UpdateLiveStream(string dorrivoId, DorriVo.Entities.Ui.Webinar.LiveStreamingModel model, string liveStreamType);
        Task<ServiceResult<LiveStreamingDataModel>> CreateUpdateLiveStream(string type, bool isUpdate = false, string id = "");
        Task<System.Collections.Generic.IList<LiveStreamingDataModel>> GetLiveStreams();
        Task<HttpResponseMessage> DeleteLiveStream(string liveStreamId);
        /// <summary>
        /// Takes type by ref, so an implementation can change the caller's variable as well as
        /// return a string.
        /// </summary>
        string GetStreamType(LiveStreamOption streamingOption, ref string type);
        bool ValidateLiveStreamInput();
        void CleanUp();
    }
}
