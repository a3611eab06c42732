/*
 * Declares live-stream operations keyed by meeting or stream id. Start, stop, update, setup and
 * delete return the raw HttpResponseMessage for the caller to inspect. Listing returns the models
 * directly, and create-or-update wraps its model in ServiceResult.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Webinar;
using NORVITRO.Services.Models;

namespace NORVITRO.Services.Interfaces
{
    public interface ILiveStreamingService  
    {
        Task<HttpResponseMessage> StartStopLiveStream(string dorrivoId, string liveStreamType, bool stop = false);
        Task<HttpResponseMessage> UpdateLiveStream(string dorrivoId, LiveStreamingModel model, string liveStreamType);
        /// <summary>
        /// When only a meeting id is passed, isEnabled defaults to false and liveStreamType to
        /// "custom".
        /// </summary>
        Task<HttpResponseMessage> InitialLiveStreamingSetup(string meetingId, bool isEnabled = false, string liveStreamType = "custom" );
        Task<IList<LiveStreamingDataModel>> GetLiveStreams();

        Task<ServiceResult<LiveStreamingDataModel>> CreateUpdateLiveStream(LiveStreamingDataModel liveStreamingDataModel, bool isUpdate = false, string id = "");

        Task<HttpResponseMessage> DeleteLiveStream(string liveStreamId);
    }
}
