/*
 * Feedback options: FeedbackResponse says whether feedback is enabled and lists Reason entries,
 * each a bindable view model.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class Reason:ViewModelBase
    {
        private bool isReasonSelected=false;
        public string code { get; set; }
        public string message { get; set; }
        public bool IsReasonSelected { get { return isReasonSelected; }

            set
            {
                isReasonSelected = value;
                // Raised on every assignment, even when the value is unchanged, so bound views
                // always refresh.
                RaisePropertyChanged(() => IsReasonSelected);
 
            }
        }
    }

    public class FeedbackResponse
    {
        public bool enabled { get; set; }
        public List<Reason> reasons { get; set; }
    }

    public class FeedbackReason
    {
        public string message { get; set; }
    }
}
