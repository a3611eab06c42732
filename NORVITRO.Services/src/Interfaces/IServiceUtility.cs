using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Services.Models;
using Newtonsoft.Json;


namespace NORVITRO.Services.Interfaces
{
    /// <summary>
    /// Handlers of the OnLogout event take no arguments, so they receive no logout context.
    /// </summary>
    public delegate void OnLogout();
    public interface IServiceUtility
    {
        #region Methods

        DorriVoProfile ReadProfile(bool reLanuch = false);
        void TrackGAEvent(string Eventcategory, string Eventaction, string eventlabel = null, bool isProfilePic = false, string participantCount = "", string screenShareId="", string failureReason = "");
        void TrackGATiming(string eventcategory, string Eventaction, TimeSpan? userTime = null);
        void TrackGAScreenView(string screenName);
        /// <summary>
        /// noCache and latest are opt-in, while isAppConfigNull defaults to true.
        /// </summary>
        Task<AppConfig> GetAppConfig(bool noCache = false, bool isAppConfigNull = true, bool latest = false);
        /// <summary>
        /// dialogService is a parameter, so each call can supply its own dialog host.
        /// </summary>
        Task<T> ParseResult<T>(ServiceResult<T> result, IDialogService dialogService, bool isInPipMode = false);
        void GoogleAnalytics(HitType hitType, string eventcategory, string eventaction, string data, string uri, string screenName = null, TimeSpan? userTime = null);

        Task GetUserProfile(DorriVoProfile profile = null, bool appLaunch = false);

        Task ResetValues();
        /// <summary>
        /// Restores the main window from minimized or maximized and centres it.
        /// </summary>       
        void CenterMainWindow();

        string GetOttUserName(string id);
        /// <summary>
        /// To Get Share Url and Pin
        /// </summary>       
        Task GetShareUrlAndPinMethod(string eventCategory, string eventAction);
        /// <summary>
        /// To Save Local file 
        /// </summary>       
        Task SaveLocalFile(DorriVoProfile profile = null);


        event OnLogout OnLogout;

        /// <summary>
        /// To UpdateAddStartUp 
        /// </summary>
        void UpdateAddStartUp(bool isAddAppStartUp);
        /// <summary>
        /// To SaveSearchDataToFile 
        /// </summary>
        /// <param name="data"></param>
        void SaveSearchDataToFile(string data);
        /// <summary>
        /// To ReadSearchData 
        /// </summary>
        /// <returns></returns>
        string ReadSearchData(string fileName);
        /// <summary>
        /// To RemoveSearchHistoryFile 
        /// </summary>
        void RemoveSearchHistoryFile();




        #endregion
    }
}
