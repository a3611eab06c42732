/*
 * Pairs a reason Code and Message with a selection flag. Only IsReasonSelected raises change
 * notifications, so bound views track selection but not later edits to Code or Message.
 */
using GalaSoft.MvvmLight;
using DorriVo.Common.Properties;

namespace NORVITRO.ModelLayer.Conference.DTOs
{
    public class ReasonModel : ViewModelBase
    {
        public string Code { get; set; }

        public string Message { get; set; }

        private bool _isReasonSelected;

        public bool IsReasonSelected
        {
            get => _isReasonSelected;
            set { _isReasonSelected = value; RaisePropertyChanged(() => IsReasonSelected); }
        }
    }
}
