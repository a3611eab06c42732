/*
 * Backs a prompt that offers a framework download. DownloadCommand passes
 * Constants.DownloadFrameworkURL to the OS shell, and CancelCommand closes the overlay through
 * GlobalInstance.CloseOverlayView. Both properties build a new RelayCommand on every read.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Constant;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using System.Windows.Input;

namespace NORVITRO.ViewModels
{
    public class DownloadFrameworkViewModel : RootViewModel
    {
        public DownloadFrameworkViewModel(IDialogService dialogService) : base(dialogService)
        {
        }

        public ICommand DownloadCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DownloadMethod();
                });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    GlobalInstance.CloseOverlayView(false, true);
                });
            }
        }
        private void DownloadMethod()
        {
            // Starting a process with a URL relies on shell execution to open it in the default
            // handler.
            System.Diagnostics.Process.Start(Constants.DownloadFrameworkURL);
        }

    }

}
