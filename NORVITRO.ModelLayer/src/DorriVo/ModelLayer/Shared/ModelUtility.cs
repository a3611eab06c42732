/*
 * Helpers for the client UI. Chat text is turned into HTML with Markdig, and curly braces are
 * carried through the conversion unchanged. A file's extension picks a small icon resource, using
 * comma-separated lists from the app settings. Downloaded bytes are written to disk with start and
 * end log lines. A language change asks the user first; on Yes it ends any running call, stores
 * the new UI culture, saves local settings and relaunches the app. The file also declares two
 * empty classes and a message type that wraps an IVersionUpdateModel.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.InterProcess.DTO;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine;
using DorriVo.ModelLayer;
using NORVITRO.ModelLayer;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Markdig;
using Markdig.Extensions.EmphasisExtras;
using Newtonsoft.Json;
using ServiceWire.TcpIp;
using DialogResult = DorriVo.Entities.Enums.DialogResult;
using CopyToClipboardProperty = DorriVo.Common.Properties.Resources;


namespace DorriVo.ModelLayer.Shared
{
    public static class ModelUtility
    {
        /// <summary>
        /// Identifies this class as the source of every log entry it writes.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "ModelUtility"
        };

        /// <summary>
        /// Singleton resource lookup that GetDefaultIcon uses to map a key such as "PDFSMALL" to an
        /// icon value.
        /// </summary>
        public static DorriVoResourceLoader Resources => DorriVoResourceLoader.Instance;

        static ModelUtility()
        {
            var pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();
        }
        /// <summary>
        /// Converts the message to HTML and writes the result to chat.ChatMessage. A null message
        /// throws at the first Contains call.
        /// </summary>
        public static void FilterMessagesByLinkAndPlainText(ChatDetailsViewModel chat, string message)
        {
            bool isKidsMessage = false;
            // Braces are swapped for the markers #@ and @# so they pass through the Markdown
            // conversion, and are restored afterwards. While the flag is set, any #@ or @# already
            // in the text also comes back as a brace.
            if (message.Contains("{") || message.Contains("}"))
            {
                message = message.Replace("{", "#@");
                message = message.Replace("}", "@#");
                isKidsMessage = true;
            }
            // Entities are decoded first, so "&gt;" becomes ">" before the check below and before
            // Markdown parsing.
            var content = System.Web.HttpUtility.HtmlDecode(message);
            // A lone ">" skips the conversion and is kept as plain text. Markdown would otherwise
            // read it as an empty blockquote.
            if (content.Length == 1 && content == ">")
            {
                chat.ChatMessage = content;
                return;
            }
            // DisableHtml makes raw HTML in the message come out escaped as text instead of
            // passing through. The pipeline is rebuilt on every call.
            var pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().DisableHtml().Build();
            chat.ChatMessage = Markdown.ToHtml(content, pipeline);
            if (isKidsMessage)
            {
                chat.ChatMessage = chat.ChatMessage.Replace("#@", "{");
                chat.ChatMessage = chat.ChatMessage.Replace("@#", "}");
            }
        }

        /// <summary>
        /// Returns the icon for the first category whose list contains the extension. Extensions
        /// are lowercased with their leading dot, so "Report.PDF" is looked up as ".pdf". List
        /// entries are not trimmed, so ".jpg, .png" only matches ".png" if the entry is written
        /// without the space. A missing settings key makes Split throw.
        /// </summary>
        public static string GetDefaultIcon(string fileName)
        {
            string defaultFileIcon = string.Empty;
            string extension = Path.GetExtension(fileName).ToLowerInvariant();

            if (ConfigurationManager.AppSettings["ImageFileExtensions"].Split(',').ToList().Contains(extension))
            {
                defaultFileIcon = Resources["IMAGESMALL"];
            }
            else if (ConfigurationManager.AppSettings["VideoFileExtensions"].Split(',').ToList().Contains(extension))
            {
                defaultFileIcon = Resources["VIDEOSMALL"];
            }
            else if (ConfigurationManager.AppSettings["AudioFileExtensions"].Split(',').ToList().Contains(extension))
            {
                defaultFileIcon = Resources["AUDIOSMALL"];
            }
            else if (ConfigurationManager.AppSettings["DocumentFileExtensions"].Split(',').ToList().Contains(extension))
            {
                defaultFileIcon = Resources["WORDSMALL"];
            }
            else if (ConfigurationManager.AppSettings["PDFFileExtensions"].Split(',').ToList().Contains(extension))
            {
                defaultFileIcon = Resources["PDFSMALL"];
            }
            else if (ConfigurationManager.AppSettings["ExcelFileExtensions"].Split(',').ToList().Contains(extension))
            {
                defaultFileIcon = Resources["EXCELSMALL"];
            }
            else if (ConfigurationManager.AppSettings["ZipFileExtensions"].Split(',').ToList().Contains(extension))
            {
                defaultFileIcon = Resources["ZIPSMALL"];
            }
            else
            {
                // Used for unlisted extensions and, unless a list holds an empty entry, for names
                // with no extension.
                defaultFileIcon = Resources["ANYOTHERSMALLFILE"];
            }
            return defaultFileIcon;
        }

        /// <summary>
        /// Any failure, such as a bad path or a locked file, is logged and swallowed, so the caller
        /// cannot tell a failed save from a successful one.
        /// </summary>
        public static async Task SaveToLocalPath(byte[] download, string filePath)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification,
                    "Downloading started at local system: ", true, "SaveToLocalPath");

                if (download != null)
                {
                    // Create truncates an existing file, so saving twice to the same path
                    // replaces the content. A null array only writes the log lines.
                    using (FileStream SourceStream = File.Open(filePath, FileMode.Create))
                    {
                        SourceStream.Seek(0, SeekOrigin.End);
                        await SourceStream.WriteAsync(download, 0, download.Length);
                    }
                }

                Logger.Instance.Info(_entityIdentification,
                    "Downloading ended at local system: ", true, "SaveToLocalPath");
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, CopyToClipboardProperty.AttachmentLoadingFail,
                    "RecentViewProfileMethod", e, null, "SaveToLocalPath");
            }
        }

        /// <summary>
        /// Does nothing when ValidateLanguageChange returns null. With no language argument, the
        /// culture it returns (en-US) becomes the target.
        /// </summary>
        public static async Task LanguageChangeMethod(IServiceUtility serviceUtility, IDialogService dialogService,string language = null)
        {
            var cultureInfo = ValidateLanguageChange(language);
            if (cultureInfo == null) return;

            language = language ?? cultureInfo.Name;

            if (await dialogService.ShowDialogYesNo(CopyToClipboardProperty.LanguageChange,
                    CopyToClipboardProperty.StrLanguageChange,
                    CopyToClipboardProperty.strNo,
                    CopyToClipboardProperty.StrYes, false) == DialogResult.Yes)
            {
                // A running call is hung up first, with a two-second pause before relaunching.
                if (BaseGlobalVariables.Instance.CallIsOn)
                {
                    Messenger.Default.Send(new NotificationMessageForConference("HangCall"));
                    await Task.Delay(2000);
                }
                // The culture is stored before SaveLocalFile so the saved settings carry it into
                // the relaunched app.
                BaseGlobalVariables.Instance.UiCulture = language;
                ServiceUtility.SetUICulture();
                await serviceUtility.SaveLocalFile();
                ServiceUtility.ReLaunchApp();
            }
            else
            {
                // On No, nothing is changed; a LanguageUpdate message is sent instead.
                Messenger.Default.Send(new LanguageUpdate());
            }
        }

        /// <summary>
        /// Returns null to cancel the change and otherwise returns en-US. It cancels when no
        /// language is given and the current culture is English or supported, or when the requested
        /// language equals the stored UI culture. Example: no language and a current culture of
        /// fr-FR not in SupportedLanguages returns en-US. An invalid stored UiCulture name throws.
        /// </summary>
        private static CultureInfo ValidateLanguageChange(string language)
        {
            var cultureInfo = CultureInfo.CurrentCulture;
            if (CheckCulture(language, cultureInfo)) return null;
            var tempCurrentCulture = new CultureInfo("en-US");
            var currentUiCulture = new CultureInfo(BaseGlobalVariables.Instance.UiCulture);

            if (!string.IsNullOrEmpty(language) && string.Equals(currentUiCulture.Name, language))
            {
                return null;
            }

            return tempCurrentCulture;
        }
        /// <summary>
        /// True only for an empty language when the current culture is en-US, has a name containing
        /// "en-", or appears exactly in the comma-separated SupportedLanguages, without trimming.
        /// </summary>
        private static bool CheckCulture(string language, CultureInfo cultureInfo)
        {
            return string.IsNullOrEmpty(language) &&
                   (CultureInfo.CurrentCulture.Equals(new CultureInfo("en-US")) || cultureInfo.Name.Contains("en-") ||
                    BaseGlobalVariables.Instance.SupportedLanguages.Split(',').Any(x => x.Equals(cultureInfo.Name)));
        }
    }

    public class NoInternetInfo
    {
    }
    public class ChatNoInternetInfo
    {

    }

    public class ResetUpdateModel
    {
        /// <summary>
        /// The wrapped model is set once here and exposed read-only.
        /// </summary>
        public ResetUpdateModel(IVersionUpdateModel versionUpdateModel) => VersionUpdateModel = versionUpdateModel;

        public IVersionUpdateModel VersionUpdateModel { get; }
    }
}
