/*
 * Holds the state behind a rich-text message editor: an HTML format provider set up to export
 * inline-styled fragments, flags for the expanded, call-window and popout modes, and the message
 * text with its watermark. Setting MessageText re-evaluates the watermark against IsBullets.
 * Validate measures the text, sets IsValid as a warning flag, and starts a DispatcherTimer. When
 * that timer ticks, TimerTick clears the flag and detaches itself from the timer that fired.
 */
using GalaSoft.MvvmLight.Command;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using System.Windows.Input;
using System.Windows.Threading;
using DorriVo.Common;
using Telerik.Windows.Documents.FormatProviders.Html;
using Properties = DorriVo.Common.Properties;

namespace NORVITRO.ViewModels
{
    public class DorriVoTextFormatterViewModel : RootViewModel
    {
        #region "Private Variables"
        private readonly HtmlFormatProvider _htmlFormatProvider;
        private DispatcherTimer _dispatcherTimer;
        private bool _isExpanded;
        private bool _isFromCallWindow;
        private bool _isChatPopout;
        private bool _isValid;
        private bool _isWatermarkVisible = true;
        private string _messageText = string.Empty;
        #endregion

        #region "Constructor"
        public DorriVoTextFormatterViewModel(IDialogService dialogService) : base(dialogService)
        {
            // Export emits a fragment with inline styles and no style repository, and import
            // ignores default font and heading styles, so styling is carried on each element
            // rather than in a shared style block.
            _htmlFormatProvider = new HtmlFormatProvider
            {
                ExportSettings = new HtmlExportSettings
                {
                    StylesExportMode = StylesExportMode.Inline,
                    ExportStyleMetadata = false,
                    StyleRepositoryExportMode = StyleRepositoryExportMode.DontExportStyles,
                    SpanExportMode = SpanExportMode.DefaultBehavior,
                    ExportLocalOrStyleValueSource = false,
                    DocumentExportLevel = DocumentExportLevel.Fragment, 
                    ExportFontStylesAsTags = false, 
                    ExportHeadingsAsTags = false,
                    ImageExportMode = ImageExportMode.AutomaticInline
                },
                ImportSettings =
                {
                    UseDefaultStylesheetForFontProperties = false,
                    UseHtmlHeadingStyles = false
                }
            };
            // An empty editor is exported as an empty string instead of an empty markup fragment.
            _htmlFormatProvider.ExportSettings.ExportEmptyDocumentAsEmptyString = true;
        }
        #endregion

        #region "Public Properties"
        public HtmlFormatProvider HtmlFormatProvider => _htmlFormatProvider;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value; 
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }
        public bool IsFromCallWindow
        {
            get => _isFromCallWindow;
            set
            {
                _isFromCallWindow = value;
                RaisePropertyChanged(nameof(IsFromCallWindow));
            }
        }
        public bool IsChatPopout
        {
            get => _isChatPopout;
            set
            {
                _isChatPopout = value;
                RaisePropertyChanged(nameof(IsChatPopout));
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification. In this class only
        /// SetWatermarkVisibility reads it, so changing it alone leaves the watermark as it is
        /// until MessageText is set again.
        /// </summary>
        public bool IsBullets { get; set; }
        public bool IsWatermarkVisible
        {
            get => _isWatermarkVisible;
            set 
            {
                _isWatermarkVisible = value;
                RaisePropertyChanged(nameof(IsWatermarkVisible));
            }
        }
        #endregion

        #region "Commands"
        /// <summary>
        /// Each read builds a new RelayCommand; running it flips IsExpanded, which raises its own
        /// change notification.
        /// </summary>
        public ICommand ShowFormatterCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ShowFormatterMethod();
                });
            }
        }
        #endregion
        #region "Private Methods"
        private void ShowFormatterMethod()
        {
            IsExpanded = !IsExpanded;
        }
        #endregion

        public string MessageText
        {
            get => _messageText;
            set
            {
                _messageText = value;
                RaisePropertyChanged(nameof(MessageText));
                SetWatermarkVisibility();
            }
        }
        public string ShortenTextMessage
        {
            get => Properties.Resources.ShortenText;
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                RaisePropertyChanged(nameof(IsValid));
            }
        }
        /// <summary>
        /// Any running timer is stopped before a new one is made, so only the latest call's
        /// interval leads to IsValid being cleared. The default is five seconds; Validate passes
        /// ten.
        /// </summary>
        private void InitAutoClose(double interval = 5)
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
            }
            _dispatcherTimer = new DispatcherTimer
            {
                Interval = System.TimeSpan.FromSeconds(interval)
            };
            _dispatcherTimer.Tick += TimerTick;
            _dispatcherTimer.Start();
        }
        private void TimerTick(object sender, System.EventArgs e)
        {
            // One tick is enough: the timer that fired is stopped and unhooked right after IsValid
            // is cleared.
            if (sender is DispatcherTimer item)
            {
                IsValid = false;
                item.Stop();
                item.Tick -= TimerTick;
            }
        }
        /// <summary>
        /// The watermark shows only when MessageText is null or whitespace and IsBullets is false.
        /// An empty message with bullets on hides it, and "hi" hides it whatever IsBullets is.
        /// </summary>
        private void SetWatermarkVisibility()
        {
            if(IsBullets && (string.IsNullOrWhiteSpace(MessageText)))
            {
                IsWatermarkVisible= false;
                return;
            }
            if (!string.IsNullOrWhiteSpace(MessageText))
            {
                IsWatermarkVisible = false;
                return;
            }
            IsWatermarkVisible = true;
        }
        public bool Validate(string text)
        {
            // Only the exact sequence newline followed by carriage return is removed before
            // counting. A 1,202-character text with one such pair measures 1,200 and passes.
            var isValid = text.Replace("\n\r", string.Empty).Length <= 1200;
            // IsValid holds the opposite of the return value, so it is true when the text is over
            // the limit.
            IsValid = !isValid;
            // Every call restarts the timer, which sets IsValid back to false ten seconds later.
            InitAutoClose(10);
            return isValid;
        }
    }
}
