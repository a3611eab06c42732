/*
 * Presents a rewarded voucher drawn from the global VoucherDetails. UpdateVoucherDetails opens the
 * banner and copies the voucher fields into bindable properties, adding the brand and expiry text
 * and the two popup layouts. Commands open the detail overlay, close the popup, copy the coupon
 * and open the terms link. Opening the voucher and copying the coupon each send a metrics record
 * through the injected profile service. A logout event from the service utility runs
 * ResetProperties, which closes the banner and recomputes IsCouponAssign from the current global
 * voucher.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities.Ui.Login;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace NORVITRO.ViewModels.DashBoard
{
    public class RewardedVoucherViewModel : RootViewModel
    {
        private readonly IProfileService _profileService;
        private static IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "RewardedVoucherViewModel" };
        /// <summary>
        /// Built once in the constructor from the global UI culture; it decides the month
        /// abbreviation in the expiry text.
        /// </summary>
        private readonly CultureInfo _culture;

        #region Public Property
        public bool IsCloseVoucherBannerPopup
        {
            get
            {
                return _isCloseVoucherBannerPopup;
            }
            set
            {
                _isCloseVoucherBannerPopup = value;
                RaisePropertyChanged("IsCloseVoucherBannerPopup");
            }
        }
        /// <summary>
        /// The field initializer reads the global voucher when the object is created; a missing
        /// voucher or a null or empty code gives false.
        /// </summary>
        private bool _isCouponAssign = !string.IsNullOrEmpty(BaseGlobalVariables.Instance.VoucherDetails?.couponCode);
        private bool _isCloseVoucherBannerPopup;

        public bool IsOpenVoucherBannerPopup
        {
            get
            {
                return _isOpenVoucherBannerPopup;
            }
            set
            {
                _isOpenVoucherBannerPopup = value;
                RaisePropertyChanged("IsOpenVoucherBannerPopup");
            }
        }
        private bool _isOpenVoucherBannerPopup;
        public bool IsOpenVoucherDetailPopup
        {
            get
            {
                return _isOpenVoucherDetailPopup;
            }
            set
            {
                _isOpenVoucherDetailPopup = value;
                RaisePropertyChanged("IsOpenVoucherDetailPopup");
            }
        }

        private bool _isOpenVoucherDetailPopup;

        public bool IsCouponAssign
        {
            get
            {
                return _isCouponAssign;
            }
            set
            {
                _isCouponAssign = value;
                RaisePropertyChanged("IsCouponAssign");
            }
        }
        public string CouponCode
        {
            get
            {
                return _couponCode;
            }
            set
            {
                _couponCode = value;
                RaisePropertyChanged("CouponCode");
            }
        }
        private string _couponCode = string.Empty;
        public string BrandName
        {
            get
            {
                return _brandName;
            }
            set
            {
                _brandName = value;
                RaisePropertyChanged("BrandName");
            }
        }
        private string _brandName = string.Empty;

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // Set before the value is stored. A null value compares as false through the
                // lifted comparison. A 13-character description sets the flag, while a
                // 12-character one clears it.
                IsLargeDescription = value?.Length > 12;
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        private string _description = string.Empty;
        public string ExpiryDate
        {
            get
            {
                return _expiryDate;
            }
            set
            {
                _expiryDate = value;
                RaisePropertyChanged("ExpiryDate");
            }
        }
        private string _expiryDate = string.Empty;

        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
                RaisePropertyChanged("ImageUrl");
            }
        }
        private string _imageUrl = string.Empty;

        public string JpUIURL
        {
            get
            {
                return _jpUIURL;
            }
            set
            {
                _jpUIURL = value;
                RaisePropertyChanged("JpUIURL");
            }
        }
        private string _jpUIURL = string.Empty;

        public string SpUIURL
        {
            get
            {
                return _spUIURL;
            }
            set
            {
                _spUIURL = value;
                RaisePropertyChanged("SpUIURL");
            }
        }
        private string _spUIURL = string.Empty;

        public string TermsAndCondition
        {
            get
            {
                return _termsAndCondition;
            }
            set
            {
                _termsAndCondition = value;
                RaisePropertyChanged("TermsAndCondition");
            }
        }
        private string _termsAndCondition = string.Empty;
        public bool IsLargeDescription
        {
            get { return _isLargeDescription; }
            set
            {
                _isLargeDescription = value;
                RaisePropertyChanged("IsLargeDescription");
            }
        }
        public string BrandDetailPopup
        {
            get
            {
                return _brandDetailPopup;
            }
            set
            {
                _brandDetailPopup = value;
                RaisePropertyChanged("BrandDetailPopup");
            }
        }
        private string _brandDetailPopup = string.Empty;
        public ICommand OpenVoucherDetailCommand
        {
            get
            {
                // Each read of the property builds a new command object.
                return new RelayCommand(() => OpenVoucherDetailWindow());
            }
        }
        public ICommand CloseVoucherDetailCommand
        {
            get
            {
                return new RelayCommand(() => CloseVoucherDetailPopup());
            }
        }
        public ICommand TermConditionCommand
        {
            get
            {
                return new RelayCommand(() => OpenTermAndCondition());
            }
        }
        public ICommand CopyCouponCommand
        {
            get
            {
                return new RelayCommand(() => CopyCouponCode());
            }
        }

        private bool _isLargeDescription;
        #endregion Public Property

        public RewardedVoucherViewModel(IDialogService dialogService, IServiceUtility serviceUtility, IProfileService profileService) : base(dialogService)
        {
            IsOpenVoucherBannerPopup = false;
            // After this subscription, every logout event from the service utility calls
            // ResetProperties on this instance.
            serviceUtility.OnLogout += ResetProperties;
            _profileService = profileService;
            // The CultureInfo constructor throws for a null or unknown culture name, which would
            // stop construction of this view model.
            _culture = new CultureInfo(BaseGlobalVariables.Instance.UiCulture);
        }

        #region private methods
        private void OpenVoucherDetailWindow()
        {
            try
            {
                // The three steps share one try block. If resolving the view or sending the
                // metrics throws, the overlay is not opened and the error is only logged.
                var baseViewModel = ViewModelLocator.GetView<RewardedVoucherViewModel>(false);
                // Records a voucher click with the current CouponCode before the overlay opens.
                UpdateVoucherMetrics(true,false);
                OpenOverlayViews(baseViewModel, true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(OpenVoucherDetailWindow));
            }
        }
        private void CloseVoucherDetailPopup()
        {
            // Only raises the close flag; the view binding decides what closing means.
            IsCloseVoucherBannerPopup = true;
        }
        private void OpenTermAndCondition()
        {
            // Only absolute http or https terms links are opened; an empty link or any other
            // scheme does nothing.
            if (!string.IsNullOrEmpty(TermsAndCondition) && IsWebLink(TermsAndCondition))
            {
                Process.Start(TermsAndCondition);
            }
        }
        private static bool IsWebLink(string link)
        {
            Uri uri;
            return Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
        private void CopyCouponCode()
        {
            // An empty code skips both the clipboard write and the metrics call, so no copy is
            // recorded for a voucher without a code.
            if (!string.IsNullOrEmpty(CouponCode))
            {
                Clipboard.SetText(CouponCode);
                UpdateVoucherMetrics(false, true);
            }
        }
        #endregion

        #region Public Method
        public void ResetProperties()
        {
            IsOpenVoucherBannerPopup = false;
            // Only the banner state and the coupon flag are reset; the text fields keep the values
            // from the last UpdateVoucherDetails call.
            IsCouponAssign = !string.IsNullOrEmpty(BaseGlobalVariables.Instance.VoucherDetails?.couponCode);
        }

        public void UpdateVoucherDetails()
        {
            // The banner opens even when no voucher exists; the fields below then keep their
            // earlier values.
            IsOpenVoucherBannerPopup = true;
            IsCouponAssign = !string.IsNullOrEmpty(BaseGlobalVariables.Instance.VoucherDetails?.couponCode);
            if (BaseGlobalVariables.Instance?.VoucherDetails != null)
            {
                CouponCode = BaseGlobalVariables.Instance.VoucherDetails.couponCode;
                Description = BaseGlobalVariables.Instance.VoucherDetails.description;
                // A null brand name still gives the text "on ", because string concatenation
                // treats null as empty.
                BrandName = "on " + BaseGlobalVariables.Instance.VoucherDetails.brandName;
                // DateTime.Parse reads the text with the thread's current culture and throws on
                // null or unparseable input, which would leave the fields after this one unset.
                // The output uses a two-digit day, the abbreviated month name in _culture, and a
                // four-digit year.
                ExpiryDate = "Valid till " + DateTime.Parse(BaseGlobalVariables.Instance.VoucherDetails.expiryDate).ToString("dd MMM yyyy", _culture);
                ImageUrl = BaseGlobalVariables.Instance.VoucherDetails.imgUrl;
                JpUIURL = BaseGlobalVariables.Instance.VoucherDetails.jpUIURL;
                SpUIURL = BaseGlobalVariables.Instance.VoucherDetails.spUIURL;
                TermsAndCondition = BaseGlobalVariables.Instance.VoucherDetails.tnc;
                // A null Description counts as short, so the brand name stays on the same line.
                // Descriptions over 16 characters push the brand name onto its own line in the
                // popup, e.g. "on Brand" becomes a newline followed by "on Brand".
                BrandDetailPopup = Description?.Length > 16 ? Environment.NewLine + BrandName : BrandName;
            }
        }
        /// <summary>
        /// OpenVoucherDetailWindow passes (true, false) and CopyCouponCode passes (false, true).
        /// The coupon code is read from the bound property at call time.
        /// </summary>
        private void UpdateVoucherMetrics(bool isClickedVoucher,bool isClickedCopyCouponCode)
        {
            var voucherModel = new VouchersMetricsModel()
            {
                couponCode = CouponCode,
                clickedVoucher = isClickedVoucher,
                clickedCopyCouponCode = isClickedCopyCouponCode

        };
            // The record is handed to the profile service; nothing is returned or checked here.
            _profileService.UpdateVoucherMetrics(voucherModel);
        }
        #endregion Public Method
    }
}
