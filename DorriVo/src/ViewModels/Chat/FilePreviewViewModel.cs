/*
 * Holds the bindable state of a file preview popup: the preview and download addresses, flags that
 * choose between large image, GIF, image or recording display, a Telerik PDF source, and display
 * strings that describe the file and who shared it. Every property setter stores the value and
 * raises PropertyChanged, so the view updates whenever these are filled in from outside. The class
 * loads nothing itself. Its only behaviour is the close command, which clears the preview address
 * and then asks the base class to close the overlay views.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Ui;
using NORVITRO.Services.Interfaces;
using NORVITRO.Core;
using NORVITRO.Services;
using RestSharp;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Telerik.Windows.Documents.Fixed;

namespace NORVITRO.ViewModels.Chat
{
    /// <summary>
    /// Derives from RootViewModel for the dialog service, property-change notification and
    /// CloseOverlayViews. No preview field is set inside this class, so each one keeps its starting
    /// value until it is assigned from outside.
    /// </summary>
    public class FilePreviewViewModel : RootViewModel
    {
        #region "Data Members"

        /// <summary>
        /// Set to false explicitly so the large-image popup starts hidden; the other fields keep
        /// their type defaults, null or false.
        /// </summary>
        private bool isLargeImage = false;
        private string previewUrls;
        private string downloadUrls;
        private bool isImageGif;
        /// <summary>
        /// Telerik fixed-document source for PDF previews; it stays null until a PDF is assigned.
        /// </summary>
        private PdfDocumentSource pdfDocument;
        private string gifFilePath;
        private bool isPreviewImage;
        private string fileName;
        private string fileExtension;
        private string fileSize;
        private string fileSharedBy;
        private string fileSharedOnDate;
        private string fileSharedOnTime;
        private string meetingDetails;
        private string recordedBy;
        private bool isRecording;
        private string chatName;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Only forwards the dialog service to the base class; no preview state is prepared here.
        /// </summary>
        public FilePreviewViewModel(IDialogService dialogService) : base(dialogService)
        {
           
        }
        #endregion

        #region->Properities

        // to view large size image popup

        public bool IsLargeImage
        {
            get { return isLargeImage; }
            set
            {
                isLargeImage = value;
                // The literal must match the property name, because bindings are refreshed by that
                // name.
                RaisePropertyChanged("IsLargeImage");
            }
        }

        // Preview meeting Recording in chat history or file manger.
        public string PreviewUrls
        {
            get { return this.previewUrls; }
            set
            {
                this.previewUrls = value;
                // The expression overload takes the name from the property itself, so it follows
                // renames, unlike the string literals used by most other setters in this class.
                RaisePropertyChanged(() => this.PreviewUrls);
            }
        }

        // Preview meeting Recording in chat history or file manger.
        public string DownloadUrls
        {
            get { return this.downloadUrls; }
            set
            {
                this.downloadUrls = value;
                RaisePropertyChanged(() => this.DownloadUrls);
            }
        }

        /// <summary>
        /// To viw the Gif image.
        /// </summary>
        public bool IsImageGif
        {
            get { return this.isImageGif; }
            set
            {
                this.isImageGif = value;
                RaisePropertyChanged(() => this.IsImageGif);
            }
        }

        #endregion

        public PdfDocumentSource PDFDocument
        {
            get
            {
                return pdfDocument;

            }

            set
            {
                pdfDocument = value;
                RaisePropertyChanged("PDFDocument");
            }
        }

        // for gif image
        public string GifFilePath
        {
            get
            {
                return gifFilePath;
            }

            set
            {
                gifFilePath = value;
                RaisePropertyChanged("GifFilePath");
            }
        }

        // is Preview Image
        public bool IsPreviewImage
        {
            get
            {
                return isPreviewImage;
            }

            set
            {
                isPreviewImage = value;
                RaisePropertyChanged("IsPreviewImage");
            }
        }
        /// <summary>
        /// FileName through ChatName hold display text and a recording flag as given; this class
        /// does no parsing or formatting of them.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }

            set
            {
                fileName = value;
                RaisePropertyChanged("FileName");
            }
        }

        public string FileExtension
        {
            get
            {
                return fileExtension;
            }

            set
            {
                fileExtension = value;
                RaisePropertyChanged("FileExtension");
            }
        }
        public string FileSize
        {
            get
            {
                return fileSize;
            }

            set
            {
                fileSize = value;
                RaisePropertyChanged("FileSize");
            }
        }
        public string FileSharedBy
        {
            get
            {
                return fileSharedBy;
            }

            set
            {
                fileSharedBy = value;
                RaisePropertyChanged("FileSharedBy");
            }
        }
        public string FileSharedOnDate
        {
            get
            {
                return fileSharedOnDate;
            }

            set
            {
                fileSharedOnDate = value;
                RaisePropertyChanged("FileSharedOnDate");
            }
        }
        public string FileSharedOnTime
        {
            get
            {
                return fileSharedOnTime;
            }

            set
            {
                fileSharedOnTime = value;
                RaisePropertyChanged("FileSharedOnTime");
            }
        }
        public string MeetingDetails
        {
            get
            {
                return meetingDetails;
            }

            set
            {
                meetingDetails = value;
                RaisePropertyChanged("MeetingDetails");
            }
        }
        public string RecordedBy
        {
            get
            {
                return recordedBy;
            }

            set
            {
                recordedBy = value;
                RaisePropertyChanged("RecordedBy");
            }
        }

        public bool IsRecording
        {
            get
            {
                return isRecording;
            }

            set
            {
                isRecording = value;
                RaisePropertyChanged("IsRecording");
            }
        }
        public string ChatName
        {
            get
            {
                return chatName;
            }

            set
            {
                chatName = value;
                RaisePropertyChanged("ChatName");
            }
        }

		#region"Commands"
		/// <summary>
		/// Command to close preview popup
		/// </summary>
		public ICommand ClosePreviewPopupCommand
		{
			get
			{
				// Each read of the property builds a new RelayCommand that wraps the close method.
				// It has no can-execute delegate, so the command is always enabled.
				return new RelayCommand(() =>
				{
					ClosePreviewPopupMethod();
				});
			}
		}
		#endregion
		/// <summary>
		/// Only PreviewUrls is cleared; the download address and all file details keep their values
		/// until the next preview overwrites them.
		/// </summary>
		private void ClosePreviewPopupMethod()
		{
			// Cleared first, so views bound to the preview address are notified before the
			// overlays close.
			PreviewUrls = null;
			// Base-class call that closes the overlay views.
			CloseOverlayViews();
		}

	}
}
