/*
 * Code-behind for a SAML sign-in page hosted in a browser control. On load it points the browser
 * at the stored authorization URL, then checks each navigation for the success redirect. On that
 * redirect, the token query parameter goes into the shared global state and login flags are set. A
 * login DTO is then broadcast through the MVVM Light messenger to whichever recipient handles
 * login. Analytics and logging record each navigation's outcome.
 */
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using NORVITRO.ViewModels;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for SamlIEView.xaml
    /// </summary>
    public partial class SamlIEView : UserControl, IView
    {
        public readonly IServiceUtility _serviceUtility;
        private static IEntityIdentification entityIdentification = new EntityIdentification() { EntityName = "SamlIEView" };

        #region Public Methods / Constructor

        /// <summary>
        /// Initialise Component of Saml Login page
        /// </summary>
        public SamlIEView()
        {
            InitializeComponent();
            // Resolved from the default SimpleIoc container at construction, so IServiceUtility
            // must be registered before this view is created.
            _serviceUtility = SimpleIoc.Default.GetInstance<IServiceUtility>();
        }

        private void OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // Invoke runs the body synchronously on the UI thread, so the navigating handler waits
            // until it finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    Logger.Instance.Info(entityIdentification, "Browser Navigation Started :" + GlobalVariables.Instance.Saml.authUrl);
                    if (e.Uri.ToString().Contains("authentication/success"))
                    {
                        Logger.Instance.Info(entityIdentification, "SAML Authentication Success");
                        // Get returns null when the redirect carries no token parameter, and that
                        // null is still stored below.
                        string queryAuthToken = HttpUtility.ParseQueryString(e.Uri.Query).Get("token");
                        var loginDto = new LoginDto
                        {
                            UserName = GlobalVariables.Instance.UserProfile?.FullName,
                            Password = string.Empty,
                            ForceLogout = true,
                            LoginFlow = true,
                            RefreshRequired = false
                        };
                        var objLoginDTO = ServiceUtility.CreateLoginDTOModel(loginDto);
                        GlobalVariables.Instance.SSOLogin = true;
                        GlobalVariables.Instance.NORVITROLogin = true;
                        GlobalVariables.Instance.Saml.token = queryAuthToken;
                        GlobalVariables.Instance.FreshLogin = true;
                        GlobalVariables.Instance.ResetToken();
                        CommonUtility.TrackEvent("SAML Login");
                        // Sent only after the token and flags are stored, so recipients see the
                        // new login state.
                        Messenger.Default.Send(objLoginDTO);
                        Logger.Instance.Info(entityIdentification, "App Rediection Success");
                    }
                    // Reached after every navigation that doesn't throw, not only the success
                    // redirect.
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_CompanyDomain, GAConstants.GA_Success);
                }
                catch (Exception ex)
                {
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Sign, GAConstants.GA_CompanyDomain, GAConstants.GA_Failure);
                    Logger.Instance.Error(entityIdentification, ex);
                }
            });
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Instance.Info(entityIdentification, "Browser URL Set From control load:" + GlobalVariables.Instance.Saml.authUrl);
            // authUrl must be an absolute URI string; new Uri throws for null or relative input.
            browser.Source = new Uri(GlobalVariables.Instance.Saml.authUrl);
        }
        #endregion


    }
}
