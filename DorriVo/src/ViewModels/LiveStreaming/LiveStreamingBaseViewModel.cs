/*
 * Keeps a bindable list of live-stream configurations for views built on RootViewModel.
 * AddLiveStreams rebuilds that list from data models by copying each model's fields, then raises
 * change notifications so bindings re-read both the list and the empty flag. NoLiveStreams is
 * worked out from the current list each time it is read, not stored.
 */
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.ModelLayer.Meetings.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NORVITRO.ViewModels.LiveStreaming
{
    public class LiveStreamingBaseViewModel : RootViewModel
    {
        /// <summary>
        /// Stays null until AddLiveStreams or the LiveStreams setter assigns it.
        /// </summary>
        private ObservableCollection<LiveStreamConfigurationModel> _liveStreams;

        public LiveStreamingBaseViewModel(IDialogService dialogService, ILiveStreamingModel liveStreamingModel)
             : base(dialogService)
        {
            LiveStreamingModel = liveStreamingModel;
        }

        public ObservableCollection<LiveStreamConfigurationModel> LiveStreams
        {
            get
            {
                return _liveStreams;
            }
            set
            {
                _liveStreams = value;
                RaisePropertyChanged("LiveStreams");
            }
        }

        public ILiveStreamingModel LiveStreamingModel { get; set; }

        public bool NoLiveStreams
        {
            get
            {
                // A null list gives null == 0, which is false, so the empty flag is true only once
                // a list exists and holds nothing.
                return LiveStreams?.Count == 0;
            }
        }

        public void AddLiveStreams(IList<LiveStreamingDataModel> models)
        {
            // Each call throws away the earlier entries instead of adding to them.
            LiveStreams = new ObservableCollection<LiveStreamConfigurationModel>();
            if (models!=null && models.Count>0)
            {
                foreach(var liveStreaming in models)
                {
                    LiveStreams.Add(new LiveStreamConfigurationModel
                    {
                        Id= liveStreaming._id,
                        StreamName=liveStreaming.streamName,
                        StreamingUrl = liveStreaming.streamingUrl,
                        StreamKey=liveStreaming.streamKey,
                        DorriVoId=liveStreaming.dorrivoId,
                        StreamPlatform=liveStreaming.streamPlatform
                    });
                }
                // The setter on line 50 already raised this for the empty list, so this second
                // raise is what makes bindings re-read the collection once it is filled.
                // NoLiveStreams is raised once the list is final.
                RaisePropertyChanged("LiveStreams");
            }
            // Raised on every call, even for null or empty input, so the empty-state binding still
            // updates when the loop is skipped.
            RaisePropertyChanged("NoLiveStreams");
        }
    }
}
