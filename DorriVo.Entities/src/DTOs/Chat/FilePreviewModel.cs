/*
 * Bindable view model for one file shown in a chat preview: where the file lives, what kind it is,
 * how it is rendered (large image, animated image, preview image or PDF document), and who shared
 * or recorded it and when. It derives from MvvmLight's ViewModelBase. Every property except
 * IsDocument stores its value in a private backing field and then raises PropertyChanged under its
 * own name, so WPF bindings refresh when a value is assigned. The event is raised on every
 * assignment, even when the value is unchanged.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities.Enums;
using Telerik.Windows.Documents.Fixed;

namespace DorriVo.Entities.DTOs.Chat
{
    public class FilePreviewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields, written only through the matching public properties so that each change
        /// is announced.
        /// </summary>
        private bool isLargeImage;
        private string url;
        private FileType fileType;
        private string previewType;
        private PdfDocumentSource pdfDocument;
        private bool isGiff;
        private bool isPreviewImage;
        private string fileName;
        private string fileExtension;
        private bool isRecording;
        private string fileSize;
        private string fileSharedBy;
        private string fileSharedOnDate;
        private string fileSharedOnTime;
        private string meetingDetails;
        private string recordedBy;
        public bool IsLargeImage
        {
            get { return isLargeImage; }
            set
            {
                isLargeImage = value;
                // nameof keeps the raised name in step with the property if it is renamed; a
                // mismatched string would leave bound views unrefreshed.
                RaisePropertyChanged(nameof(IsLargeImage));
            }
        }
        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                RaisePropertyChanged(nameof(Url));
            }
        }
        public FileType FileType
        {
            get { return fileType; }
            set
            {
                fileType = value;
                RaisePropertyChanged(nameof(FileType));
            }
        }
        public string PreviewType
        {
            get { return previewType; }
            set
            {
                previewType = value;
                RaisePropertyChanged(nameof(PreviewType));
            }
        }
        /// <summary>
        /// A plain auto-property: assigning it raises no PropertyChanged, so a view bound to it
        /// does not see later changes.
        /// </summary>
        public bool IsDocument { get; set; }
        /// <summary>
        /// Holds a Telerik fixed-document source for PDF rendering; it is null until assigned.
        /// </summary>
        public PdfDocumentSource PdfDocument
        {
            get { return pdfDocument; }
            set
            {
                pdfDocument = value;
                RaisePropertyChanged(nameof(PdfDocument));
            }
        }
        public bool IsGiff
        {
            get { return isGiff; }
            set
            {
                isGiff = value;
                RaisePropertyChanged(nameof(IsGiff));
            }
        }

        public bool IsPreviewImage
        {
            get { return isPreviewImage; }
            set
            {
                isPreviewImage = value;
                RaisePropertyChanged(nameof(IsPreviewImage));
            }
        }

        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                RaisePropertyChanged(nameof(FileName));
            }
        }
        public string FileExtension
        {
            get { return fileExtension; }
            set
            {
                fileExtension = value;
                RaisePropertyChanged(nameof(FileExtension));
            }
        }
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                isRecording = value;
                RaisePropertyChanged(nameof(IsRecording));
            }
        }
        /// <summary>
        /// The size is kept as text, so any formatting or units are applied before it is assigned.
        /// </summary>
        public string FileSize
        {
            get { return fileSize; }
            set
            {
                fileSize = value;
                RaisePropertyChanged(nameof(FileSize));
            }
        }
        public string FileSharedBy
        {
            get { return fileSharedBy; }
            set
            {
                fileSharedBy = value;
                RaisePropertyChanged(nameof(FileSharedBy));
            }
        }
        /// <summary>
        /// The date and time of sharing are stored as two separate strings and set independently,
        /// each raising its own change event.
        /// </summary>
        public string FileSharedOnDate
        {
            get { return fileSharedOnDate; }
            set
            {
                fileSharedOnDate = value;
                RaisePropertyChanged(nameof(FileSharedOnDate));
            }
        }
        public string FileSharedOnTime
        {
            get { return fileSharedOnTime; }
            set
            {
                fileSharedOnTime = value;
                RaisePropertyChanged(nameof(FileSharedOnTime));
            }
        }
        public string MeetingDetails
        {
            get { return meetingDetails; }
            set
            {
                meetingDetails = value;
                RaisePropertyChanged(nameof(MeetingDetails));
            }
        }
        public string RecordedBy
        {
            get { return recordedBy; }
            set
            {
                recordedBy = value;
                RaisePropertyChanged(nameof(RecordedBy));
            }
        }
    }
}
