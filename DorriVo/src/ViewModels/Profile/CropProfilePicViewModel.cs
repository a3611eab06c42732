/*
 * Lets the user crop a chosen picture and upload it as the profile picture. The image at FilePath
 * is first scaled to fit within 290 by 290 pixels. The crop rectangle from CropService is then cut
 * out of that scaled image and written as ProfilePic.png under the local application data folder.
 * SaveProfileSettingsMethod uploads that same file through IProfileService and reports success or
 * failure in a dialog. FilePath and CropService must be set before the save command runs.
 */
using GalaSoft.MvvmLight.Command;
using NORVITRO.ImageCropper;
using NORVITRO.Services.Interfaces;
using DorriVo.Common;
using DorriVo.Common.Properties;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using NORVITRO.Core;
using NORVITRO.Services.Models;
using DorriVo.Entities;
using DorriVo.Constant;

namespace NORVITRO.ViewModels.Profile
{
    public class CropProfilePicViewModel : RootViewModel
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(CropProfilePicViewModel)
        };
        private readonly IProfileService _profileService;
        private string _filePath;
        /// <summary>
        /// Supplies the crop rectangle. GetCroppedImage dereferences it without a null check, so it
        /// must be assigned before saving.
        /// </summary>
        public CropService CropService { get; set; }
       

        public string FilePath
        {
            get => this._filePath;
            set
            {
                this._filePath = value;
                this.RaisePropertyChanged("FilePath");
            }
        }

        public CropProfilePicViewModel(IProfileService profileService, IDialogService dialogService) : base(dialogService)
        {
            this._profileService = profileService;
        }

        public ICommand SaveProfileSettingsCommand => new RelayCommand((() =>this.SaveProfileSettingsMethod()), (() =>this.CanExecuteCommand()));

        private async Task SaveProfileSettingsMethod()
        {
            try
            {
                // Without a connection the method returns before any flag is set, so no file is
                // written and no dialog is shown.
                if (!this.IsConnectedToInternet())
                    return;
                this.InProgress = true;
                this.LoaderVisibility = true;
                string fileLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ProfilePic.png");
                // Cropping errors propagate from GetCroppedImage; a null or zero-sized crop writes
                // no file, so an earlier ProfilePic.png, if any, may still be uploaded.
                this.GetCroppedImage();
                // The flag is raised before the upload and set back to false when the result is
                // null or false, or when any step throws.
                GlobalInstance.IsProfilePicSet = true;
                ServiceResult<bool> result;
                var res = await this._profileService.UploadProfilePic(fileLocation, "profilePic.png");
                result = res;
               
                // A null result counts as failure, and its message falls back to the general error
                // text.
                if (result != null && result.Data)
                {
                    await DialogService.ShowOkWithSuccessImgDialog(Resources.ProfilePicAdded, Resources.SettingsLabel);
                    GlobalInstance.CloseOverlayView(false, true);
                }
                else
                {
                    GlobalInstance.IsProfilePicSet = false;
                    await this.DialogService.ShowOkDialog(result?.Message ?? Resources.GeneralErrorMsg, Resources.SettingsLabel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "SaveProfileSettingsMethod");
                GlobalInstance.IsProfilePicSet = false;
                await this.DialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.SettingsLabel);
            }
            finally
            {
                this.InProgress = false;
                this.LoaderVisibility = false;
            }
        }
        private void GetCroppedImage()
        {
            try
            {
                CropArea croppedArea = this.CropService.GetCroppedArea();
                if (croppedArea == null)
                    return;
                // The int casts truncate fractional coordinates, so a width of 0.9 becomes 0 and
                // the next check rejects it.
                Rectangle destRect = new Rectangle((int)croppedArea.CroppedRectAbsolute.X, (int)croppedArea.CroppedRectAbsolute.Y, (int)croppedArea.CroppedRectAbsolute.Width, (int)croppedArea.CroppedRectAbsolute.Height);
                if (destRect.Width == 0 || destRect.Height == 0)
                    return;
                using (Bitmap bitmap = new Bitmap(destRect.Width, destRect.Height))
                using (Image fromFile = Image.FromFile(this.FilePath))
                using (Bitmap resizedImage = this.GetResizedImage(fromFile))
                {
                    // destRect is read as pixel coordinates in the resized image, not in the
                    // original file. That region is drawn onto the whole output bitmap, which has
                    // the same size, so it is copied one to one.
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                        graphics.DrawImage(resizedImage, new Rectangle(0, 0, bitmap.Width, bitmap.Height), destRect, GraphicsUnit.Pixel);
                    string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ProfilePic.png");
                    // This overwrites any existing ProfilePic.png at the same path the upload
                    // reads from.
                    bitmap.Save(filename);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "GetCroppedImage");
                // Rethrowing after logging lets SaveProfileSettingsMethod show its general error
                // dialog.
                throw;
            }
        }

        /// <summary>
        /// Scales by the smaller of the two ratios so the image fits inside 290 by 290 and keeps
        /// its aspect ratio. For 1160 by 580 the factors are 0.25 and 0.5, so the result is 290 by
        /// 145. Images smaller than 290 pixels are enlarged. The caller disposes the returned
        /// bitmap.
        /// </summary>
        private Bitmap GetResizedImage(Image image)
        {  
            int width = image.Width;
            int height = image.Height;

            float widthScale = 290f / width;
            float heightScale = 290f / height;
            float scalingFactor = Math.Min(widthScale, heightScale);

            int scaledWidth = (int)(width * scalingFactor);
            int scaledHeight = (int)(height * scalingFactor);

            Bitmap resizedImage = new Bitmap(image, scaledWidth, scaledHeight);

            return resizedImage;
        }
       
    }
}
