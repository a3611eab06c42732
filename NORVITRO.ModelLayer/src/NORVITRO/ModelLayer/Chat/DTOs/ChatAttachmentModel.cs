/*
 * Holds one chat attachment for data binding. MVVM Light's ViewModelBase supplies
 * RaisePropertyChanged, which every setter calls after storing its value so bound views refresh.
 * Seven read-only flags sort the attachment by matching FileName's lower-cased extension against
 * comma-separated lists in app settings, and an eighth flag is true when none of them match. The
 * FileName setter is the only place these computed flags are announced, so views bound to them
 * update when a name is assigned. The other members are plain notifying fields for message time,
 * sender, thread, and several URL and link strings.
 */
using GalaSoft.MvvmLight;
using DorriVo.Common.Properties;
using System;
using System.Configuration;
using System.Linq;

namespace NORVITRO.ModelLayer.Chat.DTOs
{
    /// <summary>
    /// There is no constructor, so a new instance starts with null strings, a default DateTime,
    /// CanDelete false and IsDownloadEnable true.
    /// </summary>
    public class ChatAttachmentModel : ViewModelBase
    {



        #region Properties


        private DateTime messageDateTime;

        /// <summary>
        /// Date and time of message
        /// </summary>
        public DateTime MessageDateTime
        {
            get => messageDateTime;
            // Like every setter in this class, it raises the change notification on each
            // assignment, even when the new value equals the old one.
            set { messageDateTime = value; RaisePropertyChanged(() => MessageDateTime); }
        }


        /// <summary>
        /// Checking attachment is Image
        /// </summary>
        public bool IsImage
        {
            get
            {
                // A null or empty name returns false at once, so no configuration is read until a
                // file name exists.
                if (!string.IsNullOrEmpty(FileName))
                {
                    // AppSettings returns null when the key is absent, so the ImageFileExtensions
                    // setting must be present for this getter to succeed once FileName is set.
                    string ImageFileExtensions = ConfigurationManager.AppSettings["ImageFileExtensions"];
                    // GetExtension keeps the leading dot and the result is lower-cased, but Split
                    // does not trim, so list entries must look like ".jpg" with no spaces. For
                    // "Photo.JPG" the value ".jpg" is looked up, and a list ".png, .jpg" would not
                    // match it because its second entry is " .jpg".
                    return ImageFileExtensions.Split(',').ToList().Contains(System.IO.Path.GetExtension(FileName).ToLowerInvariant());
                }
                return false;
            }
        }
        /// <summary>
        /// Checking attachment is Video
        /// </summary>
        public bool IsVideo
        {
            get
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Same extension check as IsImage, against the VideoFileExtensions setting.
                    // The setting is read again on every get, so nothing is cached.
                    string VideoFileExtensions = ConfigurationManager.AppSettings["VideoFileExtensions"];
                    return VideoFileExtensions.Split(',').ToList().Contains(System.IO.Path.GetExtension(FileName).ToLowerInvariant());
                }
                return false;
            }
        }
        /// <summary>
        /// Checking attachment is Audio
        /// </summary>
        public bool IsAudio
        {
            get
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Same check against AudioFileExtensions. An extension listed in more than one
                    // setting makes more than one flag true at once.
                    string AudioFileExtensions = ConfigurationManager.AppSettings["AudioFileExtensions"];
                    return AudioFileExtensions.Split(',').ToList().Contains(System.IO.Path.GetExtension(FileName).ToLowerInvariant());
                }
                return false;
            }
        }
        /// <summary>
        /// Checking attachment is Document
        /// </summary>
        public bool IsDocument
        {
            get
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Same check against DocumentFileExtensions.
                    string DocumentFileExtensions = ConfigurationManager.AppSettings["DocumentFileExtensions"];
                    return DocumentFileExtensions.Split(',').ToList().Contains(System.IO.Path.GetExtension(FileName).ToLowerInvariant());
                }
                return false;
            }
        }
        /// <summary>
        /// Checking attachment is Excel
        /// </summary>
        public bool IsExcel
        {
            get
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Same check against ExcelFileExtensions.
                    string ExcelFileExtensions = ConfigurationManager.AppSettings["ExcelFileExtensions"];
                    return ExcelFileExtensions.Split(',').ToList().Contains(System.IO.Path.GetExtension(FileName).ToLowerInvariant());
                }
                return false;
            }
        }
        /// <summary>
        /// Checking attachment is PDF
        /// </summary>
        public bool IsPDF
        {
            get
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Same check against PDFFileExtensions.
                    string PDFFileExtensions = ConfigurationManager.AppSettings["PDFFileExtensions"];
                    return PDFFileExtensions.Split(',').ToList().Contains(System.IO.Path.GetExtension(FileName).ToLowerInvariant());
                }
                return false;
            }
        }
        /// <summary>
        /// Checking attachment is Zip
        /// </summary>
        public bool IsZip
        {
            get
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Same check against ZipFileExtensions.
                    string ZipFileExtensions = ConfigurationManager.AppSettings["ZipFileExtensions"];
                    return ZipFileExtensions.Split(',').ToList().Contains(System.IO.Path.GetExtension(FileName).ToLowerInvariant());
                }
                return false;
            }
        }

        /// <summary>
        /// Checking attachment is any other document
        /// </summary>
        public bool IsAnyOtherDocument
        {
            get
            {
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Evaluates the seven flags in turn and stops at the first true one, so one
                    // call can read up to seven settings, and each key it reaches must exist. For
                    // example, "notes.xyz" matching no list gives true, while an empty name
                    // already returned false above.
                    return (!IsImage && !IsVideo && !IsAudio && !IsDocument && !IsExcel && !IsPDF && !IsZip);
                }
                return false;
            }
        }


        /// <summary>
        /// Kept apart from MessageDateTime; nothing in this class computes one from the other.
        /// </summary>
        private string messageDateString;

        /// <summary>
        /// massage date in formatted manner(Today,Yesterday,Date)
        /// </summary>
        public string MessageDateString
        {
            get => messageDateString;
            set { messageDateString = value; RaisePropertyChanged(() => MessageDateString); }
        }




        private string createdBy;

        /// <summary>
        /// attachment send by
        /// </summary>
        public string CreatedBy
        {
            get => createdBy;
            set { createdBy = value; RaisePropertyChanged(() => CreatedBy); }
        }


        private string threadId;

        /// <summary>
        /// attachment theread id
        /// </summary>
        public string ThreadId
        {
            get => threadId;
            set { threadId = value; RaisePropertyChanged(() => ThreadId); }
        }





        private string senderName;

        /// <summary>
        /// Attachment sender name
        /// </summary>
        public string SenderName
        {
            get => senderName;
            set { senderName = value; RaisePropertyChanged(() => SenderName); }
        }



        /// <summary>
        /// Starts true, so the open-attachment button is enabled until a caller turns it off.
        /// </summary>
        private bool isDownloadEnable = true;
        /// <summary>
        /// True value for IsDownloadEnable(Open attachment button)
        /// </summary>
        public bool IsDownloadEnable
        {
            get => isDownloadEnable;
            set { isDownloadEnable = value; RaisePropertyChanged(() => IsDownloadEnable); }
        }




        private string time;

        /// <summary>
        /// time of chat message
        /// </summary>
        public string Time
        {
            get => time;
            set { time = value; RaisePropertyChanged(() => Time); }
        }

        private string imageTrancodedURL;

        /// <summary>
        /// Image preview url using in chat
        /// </summary>
        public string ImageTrancodedURL
        {
            get => imageTrancodedURL;
            set { imageTrancodedURL = value; RaisePropertyChanged(() => ImageTrancodedURL); }
        }

        private string downloadURL;

        public string DownloadURL
        {
            get { return downloadURL; }
            set { downloadURL = value; RaisePropertyChanged(() => DownloadURL); }
        }

        private string streamingURL;

        public string StreamingURL
        {
            get => streamingURL;
            set { streamingURL = value; RaisePropertyChanged(() => StreamingURL); }
        }

        private string documentURL;

        public string DocumentURL
        {
            get => documentURL;
            set { documentURL = value; RaisePropertyChanged(() => DocumentURL); }
        }


        private string fileName;

        /// <summary>
        /// attachment file name
        /// </summary>
        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value; RaisePropertyChanged(() => FileName);
                // This check runs after the value is stored. Clearing the name to null or empty
                // therefore raises FileName alone, and the type flags, which then all read false,
                // are not announced again.
                if (!string.IsNullOrEmpty(FileName))
                {
                    // Raised by string name because these properties are get-only and computed
                    // from FileName. Each string must match its property name exactly, or the
                    // binding is not refreshed.
                    RaisePropertyChanged("IsImage");
                    RaisePropertyChanged("IsVideo");
                    RaisePropertyChanged("IsAudio");
                    RaisePropertyChanged("IsDocument");
                    RaisePropertyChanged("IsExcel");
                    // IsZip is raised here as well, so a binding on it updates with the name.
                    RaisePropertyChanged("IsZip");
                    RaisePropertyChanged("IsPDF");
                    // IsAnyOtherDocument depends on the other seven flags, so it is announced
                    // together with them.
                    RaisePropertyChanged("IsAnyOtherDocument");
                }
            }
        }

        private string filePath;

        /// <summary>
        /// attachment file path
        /// </summary>
        public string FilePath
        {
            get => filePath;
            set { filePath = value; RaisePropertyChanged(() => FilePath); }
        }


        private string imagePreviewLink;

        /// <summary>
        /// Preview link for image
        /// </summary>
        public string ImagePreviewLink
        {
            get => imagePreviewLink;
            set { imagePreviewLink = value; RaisePropertyChanged(() => ImagePreviewLink); }
        }

        private string imageDownloadLink;

        /// <summary>
        /// download link for image
        /// </summary>
        public string ImageDownloadLink
        {
            get => imageDownloadLink;
            set { imageDownloadLink = value; RaisePropertyChanged(() => ImageDownloadLink); }
        }


        private string objectKey;

        public string ObjectKey
        {
            get => objectKey;
            set { objectKey = value; RaisePropertyChanged(() => ObjectKey); }
        }

        /// <summary>
        /// Defaults to false, so deletion stays off until a caller sets it.
        /// </summary>
        private bool canDelete;

        /// <summary>
        /// flag sets if self user can delete or not the attachment
        /// </summary>
        public bool CanDelete
        {
            get { return canDelete; }
            set { canDelete = value; RaisePropertyChanged(() => CanDelete); }
        }


        private string messageId;

        /// <summary>
        /// Message id
        /// </summary>
        public string MessageId
        {
            get => messageId;
            set { messageId = value; RaisePropertyChanged(() => MessageId); }
        }

        #endregion
    }
}
