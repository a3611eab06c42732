/*
 * Serves as a bindable toast model in which every setter stores its value and raises
 * PropertyChanged by name, so bound views refresh. Setting Type also picks the three color strings
 * through SetToastColors. That method writes them through their own setters, which raises three
 * more notifications. Colors set directly last only until Type is set again. StartTimer creates
 * the Windows Forms timer held in CloseNotifyTimer, and StopTimer tears it down; no Tick handler
 * is attached in this class.
 */
using System.Windows.Forms;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.Ui.Conference
{
    /// <summary>
    /// Application popup
    /// </summary>
    public class GenericToastModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// The private setter means only StartTimer and StopTimer change it. It is null before the
        /// first StartTimer and after each StopTimer.
        /// </summary>
        public Timer CloseNotifyTimer { get; private set; }

        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // The string must match the property name exactly; a mismatch leaves bound views
                // stale with no error, and the same holds for every setter below.
                this.RaisePropertyChanged("Title");
            }
        }

        private string _message;
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                this.RaisePropertyChanged("Message");
            }
        }

        /// <summary>
        /// Starts at 300 until a caller sets another width.
        /// </summary>
        private int _width = 300;
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                this.RaisePropertyChanged("Width");
            }
        }

        private bool _isHeaderVisible;
        public bool IsHeaderVisible
        {
            get
            {
                return _isHeaderVisible;
            }
            set
            {
                _isHeaderVisible = value;
                this.RaisePropertyChanged("IsHeaderVisible");
            }
        }

        /// <summary>
        /// Stored as a string rather than a number; nothing here parses or checks it.
        /// </summary>
        private string _rowHeight;
        public string RowHeight
        {
            get
            {
                return _rowHeight;
            }
            set
            {
                _rowHeight = value;
                this.RaisePropertyChanged("RowHeight");
            }
        }

        private ToastType _type;
        public ToastType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                this.RaisePropertyChanged("Type");
                // Must follow the field assignment, because SetToastColors reads _type; called
                // first, it would apply the previous type's colors. Setting the same Type again
                // still reapplies the colors and raises all the notifications.
                SetToastColors();
            }
        }

        private string _backgroundColor;
        public string BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                this.RaisePropertyChanged("BackgroundColor");
            }
        }

        private string _borderBrushColor;
        public string BorderBrushColor
        {
            get
            {
                return _borderBrushColor;
            }
            set
            {
                _borderBrushColor = value;
                this.RaisePropertyChanged("BorderBrushColor");
            }
        }

        private string _foregroundColor;
        public string ForegroundColor
        {
            get
            {
                return _foregroundColor;
            }
            set
            {
                _foregroundColor = value;
                this.RaisePropertyChanged("ForegroundColor");
            }
        }

        private string _icon;
        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                this.RaisePropertyChanged("Icon");
            }
        }

        private string _closeIcon;
        public string CloseIcon
        {
            get
            {
                return _closeIcon;
            }
            set
            {
                _closeIcon = value;
                this.RaisePropertyChanged("CloseIcon");
            }
        }
        private ToastAction _toastAction1;
        public ToastAction ToastAction1
        {
            get
            {
                return _toastAction1;
            }
            set
            {
                _toastAction1 = value;
                this.RaisePropertyChanged("ToastAction1");
            }
        }
        private ToastAction _toastAction2;
        public ToastAction ToastAction2
        {
            get
            {
                return _toastAction2;
            }
            set
            {
                _toastAction2 = value;
                this.RaisePropertyChanged("ToastAction2");
            }
        }

        /// <summary>
        /// Maps _type to background, border and foreground strings. Each case, including default,
        /// sets all three, and the Good case uses one value for both background and border. Any
        /// ToastType value other than Good, Warning or Normal falls to default. Example: Type =
        /// Warning gives BackgroundColor #FFDBDC, BorderBrushColor #D7ECFB and ForegroundColor
        /// #96181C.
        /// </summary>
        private void SetToastColors()
        {
            switch (_type)
            {
                case ToastType.Good:
                    BackgroundColor = "#17542C";
                    BorderBrushColor = "#17542C";
                    ForegroundColor = "#F5F7FB";
                    break;
                case ToastType.Warning:
                    BackgroundColor = "#FFDBDC";
                    BorderBrushColor = "#D7ECFB";
                    ForegroundColor = "#96181C";
                    break;
                case ToastType.Normal:
                    BackgroundColor = "#DAF0FF";
                    BorderBrushColor = "#8FC5FA";
                    ForegroundColor = "#0061C3";
                    break;
                default:
                    ForegroundColor = "#000000";
                    BorderBrushColor = "#FFFFFF";
                    BackgroundColor = "#FFFFFF";
                    break;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each call makes a new timer and replaces the old one without stopping it, so call
        /// StopTimer first. The interval comes from DorriVoConstant.NotifyTimer.
        /// </summary>
        public void StartTimer()
        {
            // A fresh timer has no Tick handlers, so any handler attached to an earlier timer must
            // be attached again.
            CloseNotifyTimer = new Timer { Interval = DorriVoConstant.NotifyTimer };
            CloseNotifyTimer.Start();
        }

        /// <summary>
        /// Stops, disposes and clears the timer. Because of the null check, a second call or a call
        /// before StartTimer does nothing.
        /// </summary>
        public void StopTimer()
        {
            if (CloseNotifyTimer != null)
            {
                CloseNotifyTimer.Stop();
                CloseNotifyTimer.Dispose();
                // Clearing the reference lets the null check skip an already disposed timer on the
                // next call.
                CloseNotifyTimer = null;
            }
        }
        #endregion
    }
}
