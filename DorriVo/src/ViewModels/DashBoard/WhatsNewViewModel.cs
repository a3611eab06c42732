/*
 * Pages through a list of new features one at a time. Changing the selection always recomputes
 * whether the Next or the Get Started button shows, and it also records a tracking event. The Next
 * command moves to the following item and stops at the last one. On load, the first item is
 * selected on the dispatcher. The back command closes the overlay and then tracks the close.
 */
using NORVITRO.Core;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Ui.Login;
using System;
using System.Windows;
using System.Windows.Input;
using DorriVo.Entities.ResponseModels;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using NORVITRO.Services.Interfaces;
using DorriVo.Common.Properties;

namespace NORVITRO.ViewModels.DashBoard
{
    public class WhatsNewViewModel : RootViewModel
    {
        /// <summary>
        /// Static identity used to tag log entries from this view model.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "CheckForUpdatesViewModel" };
        private readonly IServiceUtility _serviceUtility;

        /// <summary>
        /// A plain List gives no notice for in-place changes; only assigning a new list raises the
        /// change event.
        /// </summary>
        private List<WhatsNewFeature> _whatsNewModelList;
        public List<WhatsNewFeature> WhatsNewModelList
        {
            get
            {
                return _whatsNewModelList;
            }
            set
            {
                _whatsNewModelList = value;
                RaisePropertyChanged("WhatsNewModelList");
            }
        }
        private bool _nextVisibility;
        public bool NextVisibility
        {
            get
            {
                return _nextVisibility;
            }
            set
            {
                _nextVisibility = value;
                RaisePropertyChanged("NextVisibility");
            }
        }
        private bool _getStartedVisibility;
        public bool GetStartedVisibility
        {
            get
            {
                return _getStartedVisibility;
            }
            set
            {
                _getStartedVisibility = value;
                RaisePropertyChanged("GetStartedVisibility");
            }
        }
        private WhatsNewFeature _selectedWhatsNew;
        public WhatsNewFeature SelectedWhatsNew
        {
            get
            {
                return _selectedWhatsNew;
            }
            set
            {
                _selectedWhatsNew = value;
                RaisePropertyChanged("SelectedWhatsNew");
                // Setting the selection recomputes the button flags without advancing. When
                // NextButtonMethod sets the selection itself, this nested call runs first, and the
                // outer call then recomputes the flags from its own index.
                NextButtonMethod(false);
            }
        }
        public string AppVersion
        {
            get
            {
                return string.Format(Resources.CurrentVersionLabel, GlobalInstance.CurrentAppVersion);
            }
        }

        public WhatsNewViewModel(IDialogService dialogService, IServiceUtility serviceUtility) : base(dialogService)
        {
            _serviceUtility = serviceUtility;
        }

        #region WhatsNewCommand
        public ICommand WhatsNewBackButtonCommand
        {
            get
            {
                return new RelayCommand(() => WhatsNewCloseMethod());
            }
        }

        private void WhatsNewCloseMethod()
        {
            // The close runs first, so if it throws, the tracking event is not sent.
            CloseOverlayViews();
            _serviceUtility.TrackGAEvent(GAConstants.GA_WhatsNew, GAConstants.GA_CloseButton, GAConstants.GA_Success);
        }

        public RelayCommand LoadedCommand => new RelayCommand(() => ViewLoad());
        private void ViewLoad()
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Assigning through the setter also sets the initial button flags for the first
                // item.
                SelectedWhatsNew = WhatsNewModelList?.FirstOrDefault();
            }));
        }
        public ICommand NextButtonCommand
        {
            get
            {
                return new RelayCommand(() => NextButtonMethod());
            }
        }
        private void NextButtonMethod(bool setValue = true)
        {
            try
            {
                // A null or empty list skips everything, so the flags keep their previous values.
                if (WhatsNewModelList?.Count > 0)
                {
                    if (SelectedWhatsNew == null)
                    {
                        SelectedWhatsNew = WhatsNewModelList.FirstOrDefault();
                    }
                    // Items are matched by title, not by reference, so duplicate titles resolve to
                    // the first match. When nothing matches, IndexOf returns -1, and a Next press
                    // then moves to index 0.
                    int nextIndex = WhatsNewModelList.IndexOf(WhatsNewModelList.FirstOrDefault(x => x.title == SelectedWhatsNew?.title));
                    if (setValue)
                    {
                        nextIndex++;
                        // Clamps at the end. With 3 items and index 2, the increment gives 3,
                        // which is pulled back to 2, so the last item stays selected.
                        nextIndex = nextIndex >= WhatsNewModelList.Count ? WhatsNewModelList.Count - 1 : nextIndex;
                        SelectedWhatsNew = WhatsNewModelList[nextIndex];
                    }
                    // With 3 items, indexes 0 and 1 show Next and index 2 shows Get Started. An
                    // index of -1 from a failed title match shows Next.
                    NextVisibility = nextIndex < WhatsNewModelList.Count - 1;
                    GetStartedVisibility = nextIndex == WhatsNewModelList.Count - 1;
                    if (GetStartedVisibility)
                    {
                        _serviceUtility.TrackGAEvent(GAConstants.GA_WhatsNew, GAConstants.GA_LetsGetStarted, GAConstants.GA_Success);
                    }
                    else
                    {
                        _serviceUtility.TrackGAEvent(GAConstants.GA_WhatsNew, GAConstants.GA_NextButton, GAConstants.GA_Success);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged under the update event constants and leave the selection and
                // flags as far as they got.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Updates, GAConstants.GA_TakeVersionUpdate, e, null, nameof(NextButtonMethod));
            }
        }
        #endregion WhatsNewCommand
    }
}
