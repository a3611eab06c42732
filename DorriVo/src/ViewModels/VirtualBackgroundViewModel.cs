/*
 * Builds and drives the virtual background picker for a call and keeps the media engine, the
 * shared GlobalInstance selection and analytics in step with it. UpdateBackgroundImages builds one
 * ordered list: the None tile at index 0, the Blur tile at 1 and the add-custom tile at 2, then
 * user images starting at 3, then images from the app config. Other methods reach into that list
 * by fixed index. A pick goes through ChooseBackgroundTypeMethod to the None, Blur or apply-image
 * handlers. Each handler updates GlobalInstance.SelectedVBType and SelectedVBProperties, calls
 * TaltalixCallWrapper, refreshes the per-tile flags and sends an analytics event. Custom images
 * are checked, copied into a shared folder under common application data, and inserted at the head
 * of the custom group.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using MediaInfoDotNet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;
using CommonResources = DorriVo.Common.Properties.Resources;
using Path = System.IO.Path;

namespace NORVITRO.ViewModels
{
    public class VirtualBackgroundViewModel : BaseViewModel
    {
        /// <summary>
        /// Stays true until UpdateBackgroundImages runs, which sets it to true only when every tile
        /// got a bitmap.
        /// </summary>
        public bool VBImagesLoaded { get; private set; } = true;
        /// <summary>
        /// Sent as the first argument of every analytics event, and compared against the PIP window
        /// constant to pick which events are sent at all.
        /// </summary>
        public string OpeningView { get; set; } = GAConstants.GA_Settings;
        private readonly IServiceUtility _serviceUtility;

        private readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(VirtualBackgroundViewModel)
        };
        private BackgroundImageProperties _imageSelectedItem;

        public BackgroundImageProperties ImageSelectedItem
        {
            get { return _imageSelectedItem; }
            set { _imageSelectedItem = value; RaisePropertyChanged(nameof(ImageSelectedItem)); }
        }

        private ObservableCollection<BackgroundImageProperties> _backgroundImages;
        public ObservableCollection<BackgroundImageProperties> BackgroundImages
        {
            get => _backgroundImages;
            set { _backgroundImages = value; RaisePropertyChanged(nameof(BackgroundImages)); }
        }

        public VirtualBackgroundViewModel(IDialogService dialogService, IServiceUtility serviceUtility) : base(dialogService)
        {
            _serviceUtility = serviceUtility;
        }
        /// <summary>
        /// Each read of this property builds a new RelayCommand. The command parameter is the tile
        /// to remove.
        /// </summary>
        public ICommand RemoveSelectedBackgroundCommand => new RelayCommand<BackgroundImageProperties>((o) => { RemoveSelectedBackgroundMethod(o); });
        /// <summary>
        /// Re-applies the background type stored in GlobalInstance to this view.
        /// UpdateBackgroundImages must have run first, because every branch reads BackgroundImages
        /// by index. Any other type value leaves everything unchanged.
        /// </summary>
        public void SetBackgroundOnLoaded()
        {
            switch (GlobalInstance.SelectedVBType)
            {
                case BackgroundType.None:
                    NoBackgroundMethod();
                    break;
                case BackgroundType.Blur:
                    BlurEnabledMethod();
                    break;
                case BackgroundType.Image:
                    SetAppliedVBImage();
                    break;
            }
        }

        private void SetAppliedVBImage()
        {
            // Matches by exact path against the stored image URL. If nothing is stored, the null
            // URL matches no tile and the code falls back to no background.
            BackgroundImageProperties image = BackgroundImages.FirstOrDefault(i => i.PhysicalPath.Equals(GlobalInstance.SelectedVBProperties?.VBImageURL));
            if (image == null || string.IsNullOrEmpty(image.PhysicalPath))
            {
                NoBackgroundMethod();
                return;
            }
            ChooseBackgroundTypeMethod(image);
        }

        /// <summary>
        /// Removing the image that is currently applied first switches the call to no background,
        /// so the engine is never left on a deleted file. Any exception is only logged, so the tile
        /// may stay in the list if deletion fails.
        /// </summary>
        private void RemoveSelectedBackgroundMethod(BackgroundImageProperties imageProperties)
        {
            try
            {
                string path = imageProperties.PhysicalPath;
                if (GlobalInstance.SelectedVBProperties?.VBImageURL?.Equals(path) == true && GlobalInstance.SelectedVBType == BackgroundType.Image)
                {
                    NoBackgroundMethod();
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                BackgroundImages?.Remove(imageProperties);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RemoveSelectedBackgroundMethod));
            }
        }
        /// <summary>
        /// Dispatches on the tile's Action string. Only "None", "Blur" and "Apply" do anything, so
        /// the add-custom tile, whose action is "Custom", and a null tile are both ignored here.
        /// </summary>
        public void ChooseBackgroundTypeMethod(BackgroundImageProperties backgroundImage)
        {
            if (backgroundImage == null)
            {
                return;
            }
            switch (backgroundImage.Action)
            {
                case "None":
                    NoBackgroundMethod();
                    break;
                case "Blur":
                    BlurEnabledMethod();
                    break;
                case "Apply":
                    ImageSelectedItem = backgroundImage;
                    ApplySelectedBackground();
                    break;
            }
        }
        /// <summary>
        /// Requires ImageSelectedItem to be set. A tile can be deleted only if it is custom and is
        /// not the selected one, so the image in use can never be removed from the picker.
        /// </summary>
        private void UpdateImageProperties()
        {
            foreach (BackgroundImageProperties i in BackgroundImages)
            {
                i.CanDelete = i.IsCustom && ImageSelectedItem.PhysicalPath != i.PhysicalPath;
                i.IsImageSelected = ImageSelectedItem.PhysicalPath.Equals(i.PhysicalPath);
            }
        }
        private void BlurEnabledMethod()
        {
            try
            {
                // Index 1 is the Blur tile, given the fixed order built by GetAllBackgroundImages.
                ImageSelectedItem = BackgroundImages[1];
                GlobalInstance.SelectedVBProperties = null;
                GlobalInstance.SelectedVBType = BackgroundType.Blur;
                TaltalixCallWrapper.GetInstance().SetBackgroundBlur();
                TrackGoogleAnalyticsOnBackground(GAConstants.GA_BlurClick, GAConstants.GA_Success);
                TrackGoogleAnalyticsOnBackground(GAConstants.GA_BlurApply, GAConstants.GA_Success);
                UpdateImageProperties();
            }
            catch (Exception ex)
            {
                // TrackBlurGA(false) sends the failure pair outside the PIP window and sends
                // nothing from the PIP window.
                TrackBlurGA(false);
                Logger.Instance.Error(_entityIdentification, ex, nameof(BlurEnabledMethod));
            }
        }
        private void TrackBlurGA(bool success)
        {
            // This compares against the literal "PIP window" rather than GAConstants.GA_PIPWindow.
            // From that view, only a success produces an event.
            switch (OpeningView)
            {
                case "PIP window":
                    if (success)
                    {
                        TrackGoogleAnalyticsOnBackground(GAConstants.GA_VirtualBackground, GAConstants.GA_BlurLabel);
                    }
                    break;
                default:
                    TrackGoogleAnalyticsOnBackground(GAConstants.GA_BlurClick, success ? GAConstants.GA_Success : GAConstants.GA_Failure);
                    TrackGoogleAnalyticsOnBackground(GAConstants.GA_BlurApply, success ? GAConstants.GA_Success : GAConstants.GA_Failure);
                    break;
            }
        }
        private void NoBackgroundMethod()
        {
            try
            {
                // Index 0 is the None tile. Clearing SelectedVBProperties means a later
                // SetAppliedVBImage finds no match.
                ImageSelectedItem = BackgroundImages[0];
                GlobalInstance.SelectedVBProperties = null;
                GlobalInstance.SelectedVBType = BackgroundType.None;
                TaltalixCallWrapper.GetInstance().DisableVirtualBackground();
                UpdateImageProperties();
                if (OpeningView == GAConstants.GA_PIPWindow)
                {
                    TrackGoogleAnalyticsOnBackground(GAConstants.GA_VirtualBackground, GAConstants.GA_NoneLabel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(NoBackgroundMethod));
            }
        }
        /// <summary>
        /// The type and properties are stored before the file is checked. The properties are the
        /// config entry whose URL equals the tile path, or a new entry holding only the path for
        /// user images.
        /// </summary>
        private void ApplySelectedBackground()
        {
            try
            {
                GlobalInstance.SelectedVBType = BackgroundType.Image;
                DynamicVBProperties dynamicVB = GlobalInstance.AppConfig?.DefaultVBImages?.FirstOrDefault(x => x.VBImageURL.Equals(ImageSelectedItem.PhysicalPath));
                if (dynamicVB == null)
                {
                    GlobalInstance.SelectedVBProperties = new DynamicVBProperties
                    {
                        VBImageURL = ImageSelectedItem.PhysicalPath
                    };
                }
                else
                {
                    GlobalInstance.SelectedVBProperties = dynamicVB;
                }
                // A missing file shows a toast only for custom images. Any missing file then
                // resets to no background, which also clears the stored selection.
                if (!File.Exists(ImageSelectedItem.PhysicalPath))
                {
                    if (ImageSelectedItem.IsCustom)
                    {
                        MessengerInstance.Send(new ToastAttributes() { ToastDescription = CommonResources.VBImageNotFoundMsg, ToastType = ToastType.Normal });
                    }
                    TrackOnImageApplied(GAConstants.GA_Failure);
                    NoBackgroundMethod();
                    return;
                }
                bool success = TaltalixCallWrapper.GetInstance().SetBackgroundImage(ImageSelectedItem.PhysicalPath);
                // If the engine rejects the image, GlobalInstance keeps the Image type and
                // properties set above, and the tile flags are not refreshed.
                if (!success)
                {
                    MessengerInstance.Send(new ToastAttributes() { ToastDescription = CommonResources.UnsupportedBackground, ToastType = ToastType.Normal });
                    TrackOnImageApplied(GAConstants.GA_Failure);
                    return;
                }
                TrackOnImageApplied(GAConstants.GA_Success);
                UpdateImageProperties();
            }
            catch (Exception ex)
            {
                TrackOnImageApplied(GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, ex, nameof(ApplySelectedBackground));
            }
        }
        /// <summary>
        /// Custom and config images are reported with different index schemes, shown in the two
        /// methods below.
        /// </summary>
        private void TrackOnImageApplied(string eventLabel)
        {
            if (ImageSelectedItem.IsCustom)
            {
                TrackCustomImageApplied(eventLabel);
                return;
            }
            TrackDefaultImageApplied(eventLabel);
        }
        private void TrackCustomImageApplied(string eventLabel)
        {
            if (OpeningView == GAConstants.GA_PIPWindow)
            {
                TrackGoogleAnalyticsOnBackground(GAConstants.GA_VirtualBackground, GAConstants.GA_CustomImage);
                return;
            }
            // Custom images start at index 3, so subtracting 2 gives 1-based numbering. The first
            // custom image, at index 3, is reported as 1.
            int index = BackgroundImages.IndexOf(ImageSelectedItem) - 2;
            TrackGoogleAnalyticsOnBackground($"{index} {GAConstants.GA_CustomImageApply}", eventLabel);
        }
        private void TrackDefaultImageApplied(string eventLabel)
        {
            // Subtracts the three fixed tiles, less one, plus all custom tiles, giving 1-based
            // numbering of config images. With two custom images at 3 and 4, the first config
            // image at 5 gives 5 - (2 + 2) = 1.
            int index = BackgroundImages.IndexOf(ImageSelectedItem) - (2 + BackgroundImages.Count(i => i.IsCustom));
            if (OpeningView == GAConstants.GA_PIPWindow)
            {
                TrackGoogleAnalyticsOnBackground(GAConstants.GA_VirtualBackground, $"{GAConstants.GA_DefaultImage} {index}");
                return;
            }
            TrackGoogleAnalyticsOnBackground($"{index} {GAConstants.GA_DefaultImageClick}", eventLabel);
            TrackGoogleAnalyticsOnBackground($"{index} {GAConstants.GA_DefaultImageApply}", eventLabel);
        }
        /// <summary>
        /// The toast is handed back to the caller and is empty when nothing went wrong. After a
        /// successful add, index 3 holds the image just inserted, so that image is applied at once.
        /// </summary>
        public void CustomImageSelectionMethod(out ToastAttributes toastAttributes)
        {
            toastAttributes = new ToastAttributes();
            SetCustomBackground(out bool isImageAdded, toastAttributes);
            if (isImageAdded)
            {
                ChooseBackgroundTypeMethod(BackgroundImages[3]);
            }
        }
        private void SetCustomBackground(out bool isImageAdded, ToastAttributes toastAttributes = null)
        {
            isImageAdded = false;
            try
            {
                // At most five custom images are kept. Only this method and ChooseCustomImage
                // write to toastAttributes, so the caller must pass a non-null instance, as
                // CustomImageSelectionMethod does.
                if (BackgroundImages.Count(i => i.IsCustom) >= 5)
                {
                    toastAttributes.ToastDescription = CommonResources.ImageLimitMsg;
                    toastAttributes.ToastType = ToastType.Normal;
                    return;
                }
                string customImage = ChooseCustomImage(toastAttributes);
                if (string.IsNullOrEmpty(customImage))
                {
                    TrackGAOnCustomImage(false);
                    return;
                }
                isImageAdded = true;
                BackgroundImageProperties image = CreateImageProperties(customImage, isCustom: true);
                // Tracking runs before the insert, so the reported number counts the existing
                // custom images plus one. With two already present, the event is "3 …".
                TrackGAOnCustomImage(true);
                // Inserting at 3 puts the newest custom image first in the custom group, right
                // after the add-custom tile.
                BackgroundImages.Insert(3, image);
            }
            catch (Exception ex)
            {
                TrackGAOnCustomImage(false);
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetCustomBackground));
            }
        }
        /// <summary>
        /// Returns the chosen source path, or an empty string with the reason written into
        /// toastAttributes. The file is not copied here; CreateImageProperties copies it. A
        /// cancelled dialog leaves FileName empty and produces no toast.
        /// </summary>
        private string ChooseCustomImage(ToastAttributes toastAttributes = null)
        {
            OpenFileDialog openFileDialog = new()
            {
                Filter = "Image files (*.jpg, *.png) | *.jpg; *.png"
            };
            openFileDialog.ShowDialog();
            string sourceFileName = openFileDialog.FileName;

            if (string.IsNullOrEmpty(openFileDialog.FileName))
            {
                return string.Empty;
            }
            if (!CheckingInternet.IsConnectedToInternet())
            {
                toastAttributes.ToastDescription = CommonResources.strSomethingWentWrong;
                toastAttributes.ToastType = ToastType.Normal;
                return string.Empty;
            }
            if (!IsFileValid(sourceFileName))
            {
                toastAttributes.ToastDescription = CommonResources.UnsupportedBackground;
                toastAttributes.ToastType = ToastType.Normal;
                return string.Empty;
            }

            // Duplicates are found by file name alone against every tile. Copies are stored by
            // file name, so two sources with the same name would land on one target file.
            if (BackgroundImages.Any(i => Path.GetFileName(i.PhysicalPath).Equals(Path.GetFileName(sourceFileName))))
            {
                toastAttributes.ToastDescription = CommonResources.DuplicateImgMsg;
                toastAttributes.ToastType = ToastType.Warning;
                return string.Empty;
            }
            FileInfo info = new FileInfo(sourceFileName);
            // Integer division rounds down to whole MiB, so files of 5 MiB or more are rejected.
            // For example, 5,242,879 bytes gives 4 and passes, while 5,242,880 gives 5 and fails.
            if (info.Length / (1024 * 1024) >= 5)
            {
                toastAttributes.ToastDescription = CommonResources.ImageSizeRestrictionsMsg;
                toastAttributes.ToastType = ToastType.Normal;
                return string.Empty;
            }
            if (!IsImageResolutionValid(sourceFileName))
            {
                toastAttributes.ToastDescription = CommonResources.LowResolutionMsg;
                toastAttributes.ToastType = ToastType.Normal;
                return string.Empty;
            }
            return sourceFileName;
        }
        /// <summary>
        /// Checks only whether the lower-cased extension contains "jpg" or "png". A ".jpeg" file
        /// therefore fails here, even though GetAllCustomImages lists .jpeg files found in the
        /// folder.
        /// </summary>
        private bool IsFileValid(string sourceFilePath)
        {
            if (Path.GetExtension(sourceFilePath).ToLower().Contains("jpg") || Path.GetExtension(sourceFilePath).ToLower().Contains("png"))
            {
                return true;
            }
            return false;
        }
        private bool IsImageResolutionValid(string sourceFileName)
        {
            MediaFile mediaFile = new(sourceFileName);
            // Reads the first image stream through MediaInfo. A file with no streams, or one
            // smaller than 848×480 in either dimension, is rejected.
            if (!mediaFile.HasStreams || mediaFile.Image[0].Width < 848 || mediaFile.Image[0].Height < 480)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Maps a source path to its copy in the shared background folder. The file name is kept
        /// and its directory is dropped.
        /// </summary>
        private string GetFolderPath(string filePath, bool isDefault)
        {
            string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\NORVITRO\\MediaFiles\\ChangeBackground";
            // Embedded tiles are prefixed "DorriVo". GetAllCustomImages filters out any file
            // whose path contains that word, so these files are never listed as custom images.
            string name = isDefault ? "DorriVo" + Path.GetFileName(filePath) : Path.GetFileName(filePath);
            return Path.Combine(directoryPath, name);
        }
        /// <summary>
        /// The built-in None, Blur and Custom tiles come from embedded resources and are written
        /// into the folder. Config images are appended after them, and folder images are inserted
        /// at 3. The fixed indexes 0, 1 and 3 used elsewhere depend on this order.
        /// </summary>
        private List<BackgroundImageProperties> GetAllBackgroundImages()
        {
            Assembly assembly = Assembly.GetAssembly(typeof(Globals));
            string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\NORVITRO\\MediaFiles\\ChangeBackground";
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            List<BackgroundImageProperties> images = new()
            {
                CreateImageProperties(Resources[ResourceConstants.PIPNONE], "None", assembly, "NONEIMAGE"),
                CreateImageProperties(Resources[ResourceConstants.BLUR], "Blur", assembly, "BLURIMAGE"),
                CreateImageProperties(Resources[ResourceConstants.PIPCUSTOMIMAGE], "Custom", assembly, "CUSTOMIMAGE")
            };
            List<BackgroundImageProperties> defaultImages = GetDefaultImages();
            if (defaultImages != null && defaultImages.Any())
            {
                images.AddRange(defaultImages);
            }
            List<BackgroundImageProperties> customImages = GetAllCustomImages();
            if (customImages != null && customImages.Any())
            {
                images.InsertRange(3, customImages);
            }
            return images;
        }
        /// <summary>
        /// Lists .jpg, .png and .jpeg files in the shared folder as custom tiles. A folder that has
        /// to be created yields an empty list.
        /// </summary>
        private List<BackgroundImageProperties> GetAllCustomImages()
        {
            string directoryPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\NORVITRO\\MediaFiles\\ChangeBackground";
            string combinedPath;
            string[] getfiles;
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
                return new List<BackgroundImageProperties>();
            }
            List<BackgroundImageProperties> imagesCollection = new List<BackgroundImageProperties>();
            List<string> allFilesArray = new List<string>();
            var extensions = new[]
            {
                "jpg",
                "png",
                "jpeg"
            };
            foreach (string extension in extensions)
            {
                combinedPath = string.Format("*.{0}", extension);
                {
                    getfiles = Directory.GetFiles(directoryPath, combinedPath);
                    // A file whose path contains "DorriVo" is treated as an embedded tile and
                    // skipped, including a user image whose name happens to contain that word.
                    allFilesArray.AddRange(getfiles.Where(i => !i.Contains("DorriVo")));
                }
            }
            foreach (string filePath in allFilesArray)
            {
                imagesCollection.Add(CreateImageProperties(filePath, isCustom: true));
            }
            return imagesCollection;
        }
        /// <summary>
        /// Handles three cases. Config images ("Apply", not custom) keep their URL as the path and
        /// are not copied. User images ("Apply", custom) map into the folder and are copied only
        /// when the source lies elsewhere. Built-in tiles map into the folder with the prefix and
        /// are extracted from the assembly.
        /// </summary>
        private BackgroundImageProperties CreateImageProperties(string filePath,
            string action = "Apply", Assembly assembly = null, string name = "", bool isCustom = false)
        {
            string physicalFilePath = action == "Apply" && !isCustom ? filePath : GetFolderPath(filePath, !isCustom);
            if (action == "Apply" && !filePath.Equals(physicalFilePath))
            {
                CopyImageToLocalFolder(filePath, physicalFilePath);
            }
            BitmapImage image = assembly == null ?
               GetBitmapForExternalImage(filePath) :
               GetAssemblyBitmapImage(Path.GetFileName(filePath), assembly, physicalFilePath);
            return new BackgroundImageProperties()
            {
                CanDelete = isCustom && (GlobalInstance.SelectedVBProperties?.VBImageURL != physicalFilePath),
                ImageSource = image,
                PhysicalPath = physicalFilePath,
                Action = action,
                IsCustom = isCustom,
                ImageName = name,
                TextLable = GetActionLabel(action),
                IsBlur = action == "Blur",
                ImageRemoveName = isCustom ? name + Constants.Remove : string.Empty
            };
        }
        /// <summary>
        /// For a path listed in the app config, the preview URL is loaded instead of the full
        /// image. Otherwise the given path itself is loaded, which for a new custom image is the
        /// source file.
        /// </summary>
        private BitmapImage GetBitmapForExternalImage(string filePath)
        {
            DynamicVBProperties dynamicVB = GlobalInstance.AppConfig?.DefaultVBImages?.FirstOrDefault(x => x.VBImageURL.Equals(filePath));
            return dynamicVB != null ? ServiceUtility.GetBitmapImage(dynamicVB.VBImagePreviewURL, null) : ServiceUtility.GetBitmapImage(filePath, null);
        }
        /// <summary>
        /// Rewrites the physical file from the embedded resource on every load, replacing any
        /// earlier copy. A null return from the catch leaves the tile without a bitmap, which makes
        /// VBImagesLoaded false.
        /// </summary>
        private BitmapImage GetAssemblyBitmapImage(string embeddedFilePath, Assembly assembly, string physicalFilePath)
        {
            try
            {
                using (Stream resource = assembly.GetManifestResourceStream("DorriVo.Common.Assets.ChangeBackground." + embeddedFilePath))
                using (FileStream fileStream = new FileStream(physicalFilePath, FileMode.Create))
                {
                    resource.CopyTo(fileStream);
                    return ServiceUtility.GetBitmapImage(embeddedFilePath, fileStream);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetAssemblyBitmapImage));
            }
            return null;
        }
        /// <summary>
        /// Overwrites any existing target. Failures are only logged, so the tile still points at
        /// the target path, and ApplySelectedBackground later treats the missing file as not found.
        /// </summary>
        private void CopyImageToLocalFolder(string filePath, string physicalFilePath)
        {
            try
            {
                using (FileStream inStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (FileStream outStream = new FileStream(physicalFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    inStream.CopyTo(outStream);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CopyImageToLocalFolder));
            }
        }
        private void TrackGoogleAnalyticsOnBackground(string eventAction, string eventLabel)
        {
            _serviceUtility.TrackGAEvent(OpeningView, eventAction, eventLabel, false, "", "", "");
        }
        /// <summary>
        /// Tab 1 only turns the effect off in the engine and leaves GlobalInstance unchanged, so
        /// moving to another tab re-applies the stored choice. Any other value, including the
        /// default -1, re-applies it; tab 2 also sends a message to hide the popup tips.
        /// </summary>
        public void UpdateBackgroundMethod(int tabSelected = -1)
        {
            if (tabSelected == 1)
            {
                TaltalixCallWrapper.GetInstance().DisableVirtualBackground();
                return;
            }
            SetBackgroundOnLoaded();
            if (tabSelected == 2)
            {
                MessengerInstance.Send(new NotificationMessageForConference("HidePopupTipsOnVBOpened"));
            }
        }
        /// <summary>
        /// Only the three built-in tiles get a text label. "Apply" images fall to the default and
        /// get an empty one.
        /// </summary>
        private string GetActionLabel(string action)
        {
            switch (action)
            {
                case "None":
                    return CommonResources.strNone;
                case "Blur":
                    return CommonResources.strBackgroundBlur;
                case "Custom":
                    return CommonResources.StrCustom;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Replaces the whole collection, so earlier tile objects and ImageSelectedItem no longer
        /// belong to it until a handler selects a tile again.
        /// </summary>
        public void UpdateBackgroundImages()
        {
            BackgroundImages = new ObservableCollection<BackgroundImageProperties>(GetAllBackgroundImages());
            VBImagesLoaded = BackgroundImages?.All(x => x.ImageSource != null) == true;
        }
        /// <summary>
        /// A failed add is reported only outside the PIP window. From the PIP window, a success
        /// sends the plain "Custom" label with no index.
        /// </summary>
        private void TrackGAOnCustomImage(bool success)
        {
            if (success)
            {
                if (OpeningView == GAConstants.GA_PIPWindow)
                {
                    TrackGoogleAnalyticsOnBackground(GAConstants.GA_VirtualBackground, "Custom");
                    return;
                }
                int index = 1 + BackgroundImages.Count(i => i.IsCustom);
                TrackGoogleAnalyticsOnBackground($"{index} {GAConstants.GA_CustomImageAdd}", GAConstants.GA_Success);
                return;
            }
            if (OpeningView != GAConstants.GA_PIPWindow)
            {
                TrackGoogleAnalyticsOnBackground(GAConstants.GA_CustomImageAdd, GAConstants.GA_Failure);
            }
        }
        /// <summary>
        /// Picks config entries flagged isEnterprise when NORVITROLogin is set, otherwise those
        /// flagged isOTT. Entries with neither flag are appended after that group. A missing or
        /// empty config list yields an empty list.
        /// </summary>
        private List<DynamicVBProperties> GetVBForEnterpriseOTT()
        {
            if (GlobalInstance.AppConfig?.DefaultVBImages?.ToList()?.Any() != true)
            {
                return new List<DynamicVBProperties>();
            }
            List<DynamicVBProperties> vbImages;
            if (GlobalInstance.NORVITROLogin)
            {
                vbImages = GlobalInstance.AppConfig.DefaultVBImages.Where(x => x.isEnterprise)?.ToList();
            }
            else
            {
                vbImages = GlobalInstance.AppConfig.DefaultVBImages.Where(x => x.isOTT)?.ToList() ?? new List<DynamicVBProperties>();
            }
            List<DynamicVBProperties> commonImages = GlobalInstance.AppConfig.DefaultVBImages.Where(x => !x.isEnterprise && !x.isOTT)?.ToList() ?? new List<DynamicVBProperties>();
            vbImages?.AddRange(commonImages);
            return vbImages;
        }
        /// <summary>
        /// Each selected config entry becomes an "Apply" tile named after the file name in its URL.
        /// Its path is the URL as given, which ApplySelectedBackground later matches against the
        /// config to restore the full entry.
        /// </summary>
        private List<BackgroundImageProperties> GetDefaultImages()
        {
            List<BackgroundImageProperties> defaultImages = new List<BackgroundImageProperties>();
            List<DynamicVBProperties> vbImages = GetVBForEnterpriseOTT();
            foreach (DynamicVBProperties vbImage in vbImages)
            {
                defaultImages.Add(CreateImageProperties(vbImage.VBImageURL, name: Path.GetFileName(vbImage.VBImageURL)));
            }
            return defaultImages;
        }
    }
}
