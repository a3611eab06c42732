using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using DorriVo.Common.Properties;
using NORVITRO.Services.Interfaces;
using DorriVo.Common;
using NORVITRO.Services;

namespace NORVITRO.ViewModels
{
    /// <summary>
    /// AboutDorriVo ViewModel
    /// </summary>
    public class AboutDorriVoViewModel : Core.RootViewModel
    {
        #region Properties
        /// <summary>
        /// No value is assigned here or in the constructor, so AppVersion stays null until a caller
        /// sets it.
        /// </summary>
        private string _appVersion;
        public string AppVersion
        {
            get { return _appVersion; }
            set
            {
                _appVersion = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Formatted once when the instance is created, with the current year as the format
        /// argument. The label does not change if the year rolls over while this instance lives.
        /// </summary>
        private string _copyrightLabel = string.Format(DorriVo.Common.Properties.Resources.strCopyright2021TaltalixPlatformsLimited, DateTime.Now.Year);
        public string CopyrightLabel
        {
            get { return _copyrightLabel; }
            set
            {
                _copyrightLabel = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dialogService"></param>
        public AboutDorriVoViewModel(IDialogService dialogService) : base(dialogService)
        { }

        /// <summary>
        /// Done
        /// </summary>
        public ICommand DoneCommand => new RelayCommand(() =>
        {
            // Passes false when closing the overlay views from Done.
            CloseOverlayViews(false);
        });
    }
}
