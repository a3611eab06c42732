/*
 * Backs a report-a-problem form. The user picks a product, then a problem type from a list that
 * depends on that product, writes a description against a 500-character counter, and picks when
 * the problem happened. Setting SelectedProduct runs SelectProductMethod, which maps the product's
 * position in ProductList onto ListOfProducts and gets the matching options from GetProblemList;
 * some options depend on the app configuration's contacts flag. SendCommandMethod checks
 * connectivity, validates the fields in order, merges date and time into one local DateTime, and
 * sends a ReportProblemModel through IReportProblemService. ReportSentMessage and
 * IsReportSentPopup carry both validation messages and the outcome.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NORVITRO.ViewModels
{
    public class ReportProblemViewModel : RootViewModel
    {
        #region Private Fields

        private readonly IReportProblemService _reportProblemService;

        private string id;
        /// <summary>
        /// These three start at construction time; SendCommandMethod later joins ProblemOccurredOn
        /// and ProblemOccurredTime into one timestamp.
        /// </summary>
        private DateTime problemOccurredOn = DateTime.Now;
        private DateTime currentDate = DateTime.Now;
        private DateTime problemOccurredTime = DateTime.Now;
        private string sendButtonText = DorriVo.Common.Properties.Resources.strSend;
        private string reportSentMessage;
        private bool isSendReportPopup;
        private ListOfProducts feature;
        private string problemType;
        private string problemDescription;
        private string ticketId;
        private bool fileId;
        private bool isReportSentPopup;
        private DateTime _displayStartDate;
        private bool isProblemDisplay;
        private bool isTicketDisplay;
        private bool _isCalendarToggleClicked;
        private readonly IServiceUtility _serviceUtility;
        private bool isIncludeFile = true;
        private bool isTicketSelected;
        private ObservableCollection<string> problemList;
        private ObservableCollection<string> productList;
        /// <summary>
        /// Starts at the placeholder entry, which SendCommandMethod treats as no product chosen.
        /// Assigning the field directly skips the setter, so ProblemList stays null until a product
        /// is set.
        /// </summary>
        private string selectedProduct = DorriVo.Common.Properties.Resources.FeatureSelectionValidation;
        private bool imageProgressVisibility;
        /// <summary>
        /// Starts at the same 500-character allowance that the ProblemDescription setter subtracts
        /// from.
        /// </summary>
        private int commentsLength = 500;
        #endregion
        #region Public Properties
        public string Id
        {
            get => id;
            set
            {
                id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        public string ReportSentMessage
        {
            get => reportSentMessage;
            set
            {
                reportSentMessage = value;
                RaisePropertyChanged(nameof(ReportSentMessage));
            }
        }

        public bool IsSendReportPopup
        {
            get => isSendReportPopup;
            set
            {
                isSendReportPopup = value;
                RaisePropertyChanged("IsSendReportPopup");
            }
        }

        public ListOfProducts Feature
        {
            get => feature;
            set
            {
                feature = value;
                RaisePropertyChanged(nameof(Feature));
            }
        }

        public string ProblemType
        {
            get => problemType;
            set
            {
                problemType = value;
                RaisePropertyChanged(nameof(ProblemType));
            }
        }

        public DateTime ProblemOccurredOn
        {
            get => problemOccurredOn;
            set
            {
                problemOccurredOn = value;
                RaisePropertyChanged(nameof(ProblemOccurredOn));
            }
        }

        public DateTime CurrentDate
        {
            get => currentDate;
            set
            {
                currentDate = value;
                RaisePropertyChanged(nameof(CurrentDate));
            }
        }

        public DateTime ProblemOccurredTime
        {
            get => problemOccurredTime;
            set
            {
                // The value is kept when the chosen day is before today, or when it is not later
                // than now (CompareTo below 1 means earlier or equal). A future time on today's
                // date is dropped with no change notification, and the stored time stays as it
                // was.
                if (ProblemOccurredOn.Date.CompareTo(DateTime.Now.Date) < 0 || value.CompareTo(DateTime.Now) < 1)
                {
                    problemOccurredTime = value;
                    RaisePropertyChanged(nameof(ProblemOccurredTime));

                }

            }
        }

        public string ProblemDescription
        {
            get => problemDescription;
            set
            {
                problemDescription = value;
                RaisePropertyChanged(nameof(ProblemDescription));
                // Remaining characters: a 120-character description leaves 380, and a
                // 520-character one gives -20.
                CommentsLength = 500 - ProblemDescription.Length;
            }
        }

        public string TicketId
        {
            get => ticketId;
            set
            {
                ticketId = value;
                RaisePropertyChanged(nameof(TicketId));
            }
        }

        public bool FileId
        {
            get => fileId;
            set
            {
                fileId = value;
                RaisePropertyChanged(nameof(FileId));
            }
        }
        public bool IsReportSentPopup
        {
            get => isReportSentPopup;
            set
            {
                isReportSentPopup = value;
                RaisePropertyChanged("IsReportSentPopup");
            }
        }
        public DateTime DisplayStartDate
        {
            get => _displayStartDate;
            set
            {
                _displayStartDate = value;
                RaisePropertyChanged("DisplayStartDate");
            }
        }
        public bool IsProblemDisplay
        {
            get => isProblemDisplay;
            set
            {
                isProblemDisplay = value;
                RaisePropertyChanged("IsProblemDisplay");
            }
        }
        public string SendButtonText
        {
            get => sendButtonText;
            set
            {
                sendButtonText = value;
                RaisePropertyChanged("SendButtonText");
            }
        }
        public bool IsTicketDisplay
        {
            get => isTicketDisplay;
            set
            {
                isTicketDisplay = value;
                RaisePropertyChanged("IsTicketDisplay");
            }
        }

        public bool IsIncludeFile
        {
            get => isIncludeFile;
            set
            {
                isIncludeFile = value;
                RaisePropertyChanged("IsIncludeFile");
            }
        }

        public bool IsCalendarToggleClicked
        {
            get => _isCalendarToggleClicked;
            set
            {
                _isCalendarToggleClicked = value;
                RaisePropertyChanged("IsCalendarToggleClicked");
            }
        }

        public bool IsTicketSelected
        {
            get => isTicketSelected;
            set
            {
                isTicketSelected = value;
                RaisePropertyChanged("IsTicketSelected");
            }
        }
        public ObservableCollection<string> ProblemList
        {
            get => problemList;
            set
            {
                problemList = value;
                RaisePropertyChanged("ProblemList");
            }
        }

        public ObservableCollection<string> ProductList
        {
            get => productList;
            set
            {
                productList = value;
                RaisePropertyChanged("ProductList");
            }
        }
        public string SelectedProduct
        {
            get => selectedProduct;
            set
            {
                selectedProduct = value;
                RaisePropertyChanged("SelectedProduct");
                // The problem area is shown first. SelectProductMethod may hide it again for the
                // placeholder or for a product outside the switch cases.
                IsProblemDisplay = true;
                SelectProductMethod();
            }
        }
        public bool ImageProgressVisibility
        {
            get => imageProgressVisibility;
            set
            {
                imageProgressVisibility = value;
                RaisePropertyChanged(nameof(ImageProgressVisibility));
            }
        }
        public int CommentsLength
        {
            get => commentsLength;
            set
            {
                commentsLength = value;
                RaisePropertyChanged(nameof(CommentsLength));
            }
        }
        #endregion Public Properties

        #region Public Commands

        public ICommand PrivacyPolicyCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                   await PrivacyPolicy();
                });
            }
        }
        /// <summary>
        /// Each of these properties returns a new RelayCommand on every read.
        /// </summary>
        public ICommand OpenReportProblemComamnd => new RelayCommand(OpenReportProblemMethod);
        public ICommand SelectProductCommand => new RelayCommand(SelectProductMethod);
        public ICommand SendCommand => new RelayCommand(async () => await SendCommandMethod());
        public ICommand IsIncludeFileCommand => new RelayCommand(IsIncludeFileMethod);
        public ICommand IsTicketSelectedCommand => new RelayCommand(IsTicketSelectedMethod);
        public ICommand CalendarToggledClickedCommand => new RelayCommand(CalendarToggledClickedMethod);
        #endregion Public Commands
        #region Constructor
        public ReportProblemViewModel(IReportProblemService reportProblemService, IDialogService dialogService, IServiceUtility serviceUtility) : base(dialogService)
        {
            // DisplayStartDate is today at midnight. ProductList puts the placeholder at index 0,
            // which SelectProductMethod uses to detect the unselected state.
            DisplayStartDate = DateTime.Now.Date;
            _reportProblemService = reportProblemService;
            _serviceUtility = serviceUtility;
            ProductList = new ObservableCollection<string>
            {
                Resources.FeatureSelectionValidation,
                Resources.WebinarSelectOptionsMeeting,
                Resources.strChat,
                Resources.strOthers
            };
        }
        #endregion
        #region Private Methods
        private void IsIncludeFileMethod()
        {
            IsIncludeFile = !IsIncludeFile;
        }
        private void IsTicketSelectedMethod()
        {
            IsTicketSelected = !IsTicketSelected;
        }
        /// <summary>
        /// Closes the current popup and records a screen view before sending the message that opens
        /// the settings page.
        /// </summary>
        private void OpenReportProblemMethod()
        {
            GlobalInstance.CloseCurrentPopup();
            _serviceUtility.TrackGAScreenView(GAConstants.GA_Settings);
            base.MessengerInstance.Send(new OpenSettingsPage(GAConstants.GA_Settings, 0, true));
        }
        private void SelectProductMethod()
        {
            try {
                // IndexOf returns -1 when the text is not in the list.
                var selectedIndex = ProductList.IndexOf(SelectedProduct);
                // Either test catches the placeholder. The reset list holds only the
                // select-a-problem prompt, and the problem area is hidden.
                if (SelectedProduct == Resources.FeatureSelectionValidation || selectedIndex == 0)
                {
                    ProblemList = new ObservableCollection<string>
                    {
                        Resources.strSelectAProblem
                    };
                    IsProblemDisplay = false;
                    return;
                }
                    // The list position is cast straight to ListOfProducts, so the order of
                    // ProductList and the enum's numeric values must line up. A position that
                    // matches none of the handled cases reaches the default branch of
                    // GetProblemList.
                    var selectedProductName = (ListOfProducts)selectedIndex;
                    var problemList = GetProblemList(selectedProductName);
                    ProblemList = problemList;
            }catch (Exception ex) {
                Logger.Instance.Error(_rpvmlEntityIdentification, ex, nameof(SelectProductMethod));
            }
        }
        /// <summary>
        /// Assigns ProblemList directly in each branch, which raises its change notification, and
        /// also returns it; the caller then assigns the same instance again.
        /// </summary>
        private ObservableCollection<string> GetProblemList(ListOfProducts selectedProductName)
        {
            ProblemList = new ObservableCollection<string> { Resources.strSelectAProblem };
            switch (selectedProductName)
            {
                case ListOfProducts.Chat:
                    // IsAppConfig is checked before AppConfig is read. With the contacts flag on,
                    // Chat gains a Contacts option and Meeting gains a Call option.
                    if (BaseGlobalVariables.IsAppConfig() && BaseGlobalVariables.Instance.AppConfig.isContactsRequired)
                    {
                        ProblemList = new ObservableCollection<string> { Resources.strSelectAProblem, Resources.StrMessage, Resources.strContacts, Resources.strOthers };
                    }
                    else
                    {
                        ProblemList = new ObservableCollection<string> { Resources.strSelectAProblem, Resources.StrMessage, Resources.strOthers };
                    }
                    break;
                case ListOfProducts.Meeting:
                    if (BaseGlobalVariables.IsAppConfig() && BaseGlobalVariables.Instance.AppConfig.isContactsRequired)
                    {
                        ProblemList = new ObservableCollection<string> { Resources.strSelectAProblem, Resources.strAudioQuality, Resources.strVideoQuality, Resources.strScreenSharing, Resources.strRecording, Resources.StrCall, Resources.JoinMeetingHeaderLabel, Resources.strOthers };
                    }
                    else
                    {
                        ProblemList = new ObservableCollection<string> { Resources.strSelectAProblem, Resources.strAudioQuality, Resources.strVideoQuality, Resources.strScreenSharing, Resources.strRecording, Resources.JoinMeetingHeaderLabel, Resources.strOthers };
                    }
                    break;
                case ListOfProducts.Webinars:
                    // Webinars offers only Others, with no prompt entry, so its first option
                    // already passes the problem-type check in SendCommandMethod.
                    ProblemList = new ObservableCollection<string> { Resources.strOthers };
                    break;
                default:
                    ProblemList = new ObservableCollection<string> { Resources.strSelectAProblem };
                    // Products with no case hide the problem area, undoing the IsProblemDisplay
                    // value set by the SelectedProduct setter.
                    IsProblemDisplay = false;
                    break;
            }
            return ProblemList;
        }
        private async Task SendCommandMethod()
        {
            try
            {
                // Returns before the progress indicator is shown; the argument asks for the user
                // to be told there is no connection.
                if (!IsConnectedToInternet(notifyNoInternet: true))
                {
                    return;
                }

                // Shown from here on; the finally block hides it on every exit, including the
                // validation returns below.
                ImageProgressVisibility = true;
                // Checks run in a fixed order and stop at the first failure: product, then problem
                // type, then a non-blank description. Each one sets ReportSentMessage and opens
                // the popup.
                if (string.IsNullOrEmpty(SelectedProduct) || SelectedProduct == Resources.FeatureSelectionValidation)
                {
                    ReportSentMessage = Resources.FeatureSelectionValidation;
                    IsReportSentPopup = true;
                    return;
                }

                if (string.IsNullOrEmpty(ProblemType) || ProblemType == Resources.strSelectAProblem)
                {
                    ReportSentMessage = Resources.ProblemSelectValidation;
                    IsReportSentPopup = true;
                    return;
                }

                if (string.IsNullOrWhiteSpace(ProblemDescription))
                {
                    ReportSentMessage = Resources.ReportProblemDescValidation;
                    IsReportSentPopup = true;
                    return;
                }
                // Formats the date part of ProblemOccurredOn and the clock part of
                // ProblemOccurredTime, with milliseconds, then parses the joined string back with
                // the current culture to get one local timestamp.
                var cd = Convert.ToDateTime(ProblemOccurredOn.ToString("MMM dd, yyyy") + "  " + ProblemOccurredTime.ToString("HH:mm:ss.fff"));
                // Catches a future moment that the time setter let through, for example a
                // later-than-now time picked on a past date before the date was changed to today.
                if ( cd > DateTime.Now)
                {
                    ReportSentMessage = Resources.msgInvalidDateTime;
                    IsReportSentPopup = true;
                    return;
                }
                // problemOccurredOn is sent as UTC in ISO-like form with no zone suffix. fileId is
                // always empty here, and the include-file choice travels in IsIncludeFile.
                var reportProblemModel = new ReportProblemModel
                {
                    feature = SelectedProduct,
                    problemType = ProblemType,
                    problemDescription = ProblemDescription,
                    problemOccurredOn = cd.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss"),
                    ticketId = TicketId,
                    fileId = string.Empty,
                    IsIncludeFile = IsIncludeFile
                };

                var result = await _reportProblemService.SendReport(reportProblemModel, cd, GAConstants.GA_ReportProblem, GAConstants.GA_ReportProblem, true);
                // Data is the success flag; HasError tells a failed call apart from a plain false
                // result.
                if (result.Data)
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_ReportProblem, GAConstants.GA_ReportProblem, null, false, "", "", "");
                    IsReportSentPopup = true;
                    ReportSentMessage = Resources.ReportSentStatus;
                    ProductList = new ObservableCollection<string>
                    {
                        Resources.FeatureSelectionValidation,
                        Resources.WebinarSelectOptionsMeeting,
                        Resources.strChat,
                        Resources.strOthers
                    };
                    ProblemOccurredOn = DateTime.Now;
                    ProblemOccurredTime = DateTime.Now;
                    // Clearing the description also resets CommentsLength to 500 through its
                    // setter.
                    ProblemDescription = string.Empty;
                    LoaderVisibility = false;
                }
                else
                {
                    // A false result without HasError ends with no message; only the finally block
                    // runs.
                    if (result.HasError)
                    {
                        await DialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception, including a parse failure while building the timestamp, is logged
                // rather than shown to the user.
                Logger.Instance.Error(_rpvmlEntityIdentification, GAConstants.GA_ReportProblem, GAConstants.GA_ReportProblem, ex, null, nameof(SendCommandMethod));
            }
            finally
            {
                ImageProgressVisibility = false;
            }
        }
        private async Task PrivacyPolicy()
        {
            // Loads the app configuration only when it is missing. If it is still null afterwards,
            // the null-conditional leaves just the domain name in the URL.
            if (GlobalInstance.AppConfig == null)
            {
                await _serviceUtility.GetAppConfig();
            }
            var privacyUrl = GlobalInstance.DomainName + GlobalInstance.AppConfig?.privacy_url;
            // Passes the URL to the OS shell, which opens it with the default handler.
            Process.Start(privacyUrl);
        }
        private void CalendarToggledClickedMethod()
        {
            IsCalendarToggleClicked = !IsCalendarToggleClicked;
        }
        #endregion Private Methods
        /// <summary>
        /// Shared by both logging calls to tag entries with this class's name.
        /// </summary>
        private static readonly IEntityIdentification _rpvmlEntityIdentification = new EntityIdentification { EntityName = nameof(ReportProblemViewModel) };
    }
}
