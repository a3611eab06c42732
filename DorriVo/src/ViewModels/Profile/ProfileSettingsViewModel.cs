/*
 * Holds the editable profile text fields, checks them and sends them to the profile service. Each
 * text setter raises a change notification and marks the form as changed.
 * SaveProfileSettingsCommand runs SaveProfileSettingsMethod, which checks connectivity, runs the
 * name checks and then IsValidProfileDetails, and on success sends a trimmed UpdateProfileModel. A
 * successful update is followed by a profile refresh, a local save and two messenger messages, and
 * the overlay closes once the service has answered.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities;
using DorriVo.Entities.Ui;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using NORVITRO.Core;

namespace NORVITRO.ViewModels.Profile
{
    public class ProfileSettingsViewModel : RootViewModel
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(ProfileSettingsViewModel)
        };
        private readonly IProfileService _profileService;
        /// <summary>
        /// Used only after a successful update, to save the local file.
        /// </summary>
        private readonly IServiceUtility _serviceUtility;
       
        private string _firstName;
        private string _lastName;
        private string _department;
        private string _jobTitle;
        private string _location;
        private bool _isNameEditable = true;
        /// <summary>
        /// Starts false; in this class only the five text setters assign it, and always to true.
        /// </summary>
        private bool _isChanged;

        /// <summary>
        /// Any assignment, even the same value, marks the form as changed.
        /// </summary>
        public string FirstName
        {
            get => this._firstName;
            set
            {
                this._firstName = value;
                this.RaisePropertyChanged("FirstName");
                this.IsChanged = true;
            }
        }

        public string LastName
        {
            get => this._lastName;
            set
            {
                this._lastName = value;
                this.RaisePropertyChanged("LastName");
                this.IsChanged = true;
            }
        }

        public string Department
        {
            get => this._department;
            set
            {
                this._department = value;
                this.RaisePropertyChanged("Department");
                this.IsChanged = true;
            }
        }
        public string JobTitle
        {
            get => this._jobTitle;
            set
            {
                this._jobTitle = value;
                this.RaisePropertyChanged("JobTitle");
                this.IsChanged = true;
            }
        }
        public string Location
        {
            get => this._location;
            set
            {
                this._location = value;
                this.RaisePropertyChanged("Location");
                this.IsChanged = true;
            }
        }

        /// <summary>
        /// Unlike the text properties, changing this does not mark the form as changed.
        /// </summary>
        public bool IsNameEditable
        {
            get => this._isNameEditable;
            set
            {
                this._isNameEditable = value;
                this.RaisePropertyChanged("IsNameEditable");
            }
        }
        public bool IsChanged
        {
            get => this._isChanged;
            set
            {
                this._isChanged = value;
                this.RaisePropertyChanged("IsChanged");
            }
        }
        public ProfileSettingsViewModel(
          IProfileService profileService,
          IServiceUtility serviceUtility,
          IDialogService dialogService)
          : base(dialogService)
        {
            this._profileService = profileService;
            this._serviceUtility = serviceUtility;
        }

        /// <summary>
        /// Each read of these command properties builds a new RelayCommand with no CanExecute, so
        /// the commands are always enabled.
        /// </summary>
        public ICommand CloseWindowCommand => new RelayCommand((() =>
        {
            this.CloseOverlayViews();
        }));

        public ICommand SaveProfileSettingsCommand => new RelayCommand((() =>
        {
            // The returned Task is discarded, so the command returns at the first await; failures
            // are caught and logged inside SaveProfileSettingsMethod.
            this.SaveProfileSettingsMethod();
        }));

        /// <summary>
        /// Checks run in order and only the first failure is shown; nothing is saved unless all
        /// pass.
        /// </summary>
        private async Task SaveProfileSettingsMethod()
        {
            try
            {
                // When IsConnectedToInternet returns false, nothing is checked or saved and the
                // overlay stays open.
                if (!this.IsConnectedToInternet())
                    return;
                // A null FirstName throws here and is only logged.
                if (this.FirstName.Length < 2)
                {
                    // Example: "J" stops here, while "Jo" moves on to the next check.
                    await this.DialogService.ShowOkDialog(Resources.StrFirstnameMinimucharacter, Resources.SettingsLabel);
                }
                else if (!this.FirstName.All<char>(new Func<char, bool>(char.IsLetterOrDigit)))
                {
                    // Reached for names such as "Ann-Marie" or "Ann Marie", because hyphens and
                    // spaces fail char.IsLetterOrDigit; accented letters such as "é" pass.
                    await this.DialogService.ShowOkDialog(Resources.StrFirstnameAlphaNumaric, Resources.SettingsLabel);
                }
                // A profile without a last name leaves LastName null; it counts as empty.
                else if ((this.LastName?.Length ?? 0) < 2 && GlobalInstance.OTTLogin)
                {
                    // The two-character minimum applies only when GlobalInstance.OTTLogin is true;
                    // otherwise an empty or one-letter last name passes.
                    await this.DialogService.ShowOkDialog(Resources.StrLastnameMinimucharacter, Resources.SettingsLabel);
                }
                else if (!string.IsNullOrEmpty(this.LastName) && !this.LastName.All<char>(new Func<char, bool>(char.IsLetterOrDigit)))
                {
                    // A null or empty last name skips this check.
                    await this.DialogService.ShowOkDialog(Resources.strLastNameShouldBeAlphaNumeric, Resources.SettingsLabel);
                }
                else if (this.IsValidProfileDetails())
                {
                    // IsValidProfileDetails returns true when a field is invalid, so true shows
                    // this message.
                    await this.DialogService.ShowOkDialog(Resources.SpcChrCheckMsg, Resources.SettingsLabel);
                }
                else
                {
                    // Values are trimmed only here, after validation, so the checks above see any
                    // spaces around the text.
                    UpdateProfileModel updateProfile = new UpdateProfileModel()
                    {
                        name = this.FirstName?.Trim(),
                        lname = this.LastName?.Trim(),
                        department = this.Department?.Trim(),
                        jobTitle = this.JobTitle?.Trim(),
                        location = this.Location?.Trim()
                    };
                    ServiceResult<bool> result;
                    // The update is treated as failed when the result is null or its Data is
                    // false.
                    var res = await this._profileService.UpdateProfile(updateProfile);
                    result = res;
                    if (result != null && result.Data)
                    {
                        // After a successful save the profile is fetched again and stored locally
                        // before the update messages go out, so listeners read the new data.
                        await this._profileService.GetUserProfileFromNodeAPI(false);
                        // Called with null once the profile has been fetched again.
                        await this._serviceUtility.SaveLocalFile(null);
                        // PicRefreshRequired is false because this save sends no picture.
                        this.MessengerInstance.Send<ProfileUpdate>(new ProfileUpdate()
                        {
                            PicRefreshRequired = false
                        });
                        this.MessengerInstance.Send<ProfileNameUpdate>(new ProfileNameUpdate());
                    }
                    else
                        await this.DialogService.ShowOkDialog(result?.Message ?? Resources.GeneralErrorMsg, Resources.GeneralErrorMessage);
                    // The overlay closes after failure too, once the error dialog returns.
                    this.CloseOverlayViews();
                }
            }
            catch (Exception ex)
            {
                // On this path no dialog is shown and the overlay is not closed.
                Logger.Instance.Error(_entityIdentification, ex, "SaveProfileSettingsMethod");
            }
        }
        /// <summary>
        /// Returns true when a non-empty Department, JobTitle or Location has a character outside
        /// letters, digits, underscore, comma, period, space and hyphen. Empty or null fields pass.
        /// </summary>
        private bool IsValidProfileDetails()
        {
          
            // The pattern allows an empty string, and a new Regex is built on every call. Example:
            // "R&D" fails on "&", so the method returns true; "Sales, EMEA" passes.
            Regex regex = new Regex("^[a-zA-Z0-9_,. -]*$");
            if (!string.IsNullOrEmpty(this.Department) && !regex.IsMatch(this.Department))
                return true;
            // Because && binds tighter than ||, each emptiness test stays paired with the regex
            // test for its own field.
            return !string.IsNullOrEmpty(this.JobTitle) && !regex.IsMatch(this.JobTitle) ||
                   !string.IsNullOrEmpty(this.Location) && !regex.IsMatch(this.Location);
        }
    }
}
