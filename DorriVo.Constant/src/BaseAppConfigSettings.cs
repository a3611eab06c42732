/*
 * Loads application settings from the config file's appSettings into static members when the class
 * is first used, then resolves the environment-specific settings through BaseEnvChange.
 * BaseEnvChange builds each key by prefixing a setting suffix with an environment name, fills the
 * API and socket address templates with that environment's host name, and copies the results into
 * Constants. Later calls to BaseEnvChange switch environments at runtime by overwriting the same
 * static properties. The environment-independent fields are readonly, so only the static
 * constructor sets them.
 */
using System;
using System.Configuration;

namespace DorriVo.Constant
{
    public abstract class BaseAppConfigSettings
    {
        /// <summary>
        /// Set here and set again in the static constructor, which a readonly static field allows;
        /// both read the same key.
        /// </summary>
        public static readonly string DefaultEnv = ConfigurationManager.AppSettings[Constants.DEFAULTENV];
        public static string ApiBaseUrl { get; set; }
        public static string SocketBaseUrl { get; set; }
        public static string HostName { get; set; }
        public static string ConfigApi { get; set; }
        public static string ApiAddress { get; set; }
        public static string wsSocketAddress { get; set; }
        /// <summary>
        /// Static initializers run before the static constructor, and ApiAddress has no
        /// initializer, so these four start as null until BaseEnvChange assigns them.
        /// </summary>
        public static string CloudApiAddress { get; set; } = ApiAddress;
        public static string CloudwsSocketAddress { get; set; } = wsSocketAddress;
        public static string OTTApiAddress { get; set; } = ApiAddress;
        public static string OTTwsSocketAddress { get; set; } = wsSocketAddress;
        public static string Env { get; set; }
        public static bool Logging { get; set; }
        public static string AppCenterKey { get; set; }
        public static string AgoraAppId { get; set; }
        public static readonly string Help;
        public static readonly string TermsValue;
        public static readonly string PolicyValue;
        public static readonly string ProductUpdateValue;
        public static readonly string FAQS;
        public static readonly string Download;
        public static readonly string SignUp;
        public static readonly string ForgotPassword;
        public static readonly string EditProfile;
        /// <summary>The shared whiteboard's page: host, whiteboard id and token fill {0}, {1} and {2}.</summary>
        public static readonly string WhiteBoardPage;
        public static readonly string SSOLoginLink;
        public static readonly string pageSize;
        public static readonly bool AppAnalyticsEnabled;
        public static readonly string PrivateIPRange;
        public static readonly int MessageRetryDuration;
        public static readonly int OnlineInterval;
        /// <summary>
        /// Not readonly, unlike its neighbours, so other code may change the polling settings after
        /// startup.
        /// </summary>
        public static int PollingInterval;
        public static bool PollingEnabled;
        public static readonly int MaxTiles;
        public static readonly string TrackingID;
        public static readonly string AnalyticsURL;
        public static readonly string Platform;
        public static string ApiKey { get; set; }
        public static string ApiSecret { get; set; }
        public static string AppName { get; set; }
        public static string TaltalixCloudApiBaseUrl { get; set; }
        public static readonly string UserDownloadFolder;
        public static readonly string FileSize;

        // Cloud config
        public static string TaltalixCloudDeleteApiBaseUrl { get; set; }
        public static string UploadTejDriveCloudApiBaseUrl { get; set; }
        public static string JiocloudApiKey { get; set; }
        public static string TaltalixCloudApiSecret { get; set; }
        public static bool ShowEnvironmentSelectionPopup { get; set; }

        static BaseAppConfigSettings()
        {
            PollingEnabled = false;

            // Read before the count check, so a missing or non-boolean Logging value makes
            // bool.Parse throw, and class initialization fails with TypeInitializationException.
            Logging = bool.Parse(ConfigurationManager.AppSettings[Constants.Logging]);

            // Only with at least six settings are the remaining fields read; otherwise they keep
            // their defaults (null, 0 or false) and no environment is applied.
            if (ConfigurationManager.AppSettings.Count > 5)
            {
                DefaultEnv = ConfigurationManager.AppSettings[Constants.DEFAULTENV];

                Help = ConfigurationManager.AppSettings[Constants.Help];
                TermsValue = ConfigurationManager.AppSettings[Constants.TermsValue];
                PolicyValue = ConfigurationManager.AppSettings[Constants.PolicyValue];
                ProductUpdateValue = ConfigurationManager.AppSettings[Constants.ProductUpdateValue];
                FAQS = ConfigurationManager.AppSettings[Constants.FAQS];
                Download = ConfigurationManager.AppSettings[Constants.Download];
                SignUp = ConfigurationManager.AppSettings[Constants.SignUp];
                ForgotPassword = ConfigurationManager.AppSettings[Constants.Forgotpassword];
                EditProfile = ConfigurationManager.AppSettings[Constants.EditProfile];
                WhiteBoardPage = ConfigurationManager.AppSettings[Constants.WhiteBoardPage];
                SSOLoginLink = ConfigurationManager.AppSettings[Constants.SSOLoginLink];
                ApiBaseUrl = ConfigurationManager.AppSettings[Constants.ApiBaseUrl];
                SocketBaseUrl = ConfigurationManager.AppSettings[Constants.SocketBaseUrl];
                pageSize = ConfigurationManager.AppSettings[Constants.pageSize];
                // bool.Parse and the int.Parse calls below throw on a missing or malformed value,
                // which also fails class initialization.
                AppAnalyticsEnabled = bool.Parse(ConfigurationManager.AppSettings[Constants.AppAnalyticsEnabled]);
                PrivateIPRange = ConfigurationManager.AppSettings[Constants.PrivateIPRange];
                MessageRetryDuration = int.Parse(ConfigurationManager.AppSettings[Constants.messageRetryDuration]);
                OnlineInterval = int.Parse(ConfigurationManager.AppSettings[Constants.onlineInterval]);
                PollingInterval = int.Parse(ConfigurationManager.AppSettings[Constants.pollingInterval]);
                MaxTiles = int.Parse(ConfigurationManager.AppSettings[Constants.maxTiles]);
                TrackingID = ConfigurationManager.AppSettings[Constants.TrackingID];
                AnalyticsURL = ConfigurationManager.AppSettings[Constants.AnalyticsURL];
                Platform = ConfigurationManager.AppSettings[Constants.platform];

                UserDownloadFolder = ConfigurationManager.AppSettings[Constants.UserDownloadFolder];
                FileSize = ConfigurationManager.AppSettings[Constants.FileSize];
                // Runs last because it formats ApiBaseUrl and SocketBaseUrl, which are read just
                // above.
                BaseEnvChange(DefaultEnv);
            }
        }
        /// <summary>
        /// Keys are the environment name followed by a suffix from Constants, so env "Stage1" reads
        /// "Stage1" + Constants.HOSTNAME for the host. A null or empty env changes nothing.
        /// </summary>
        public static void BaseEnvChange(string env = "Stage1")
        {
            if (string.IsNullOrEmpty(env))
                return;

            AppName = ConfigurationManager.AppSettings[env + Constants.APPNAME];

            HostName = ConfigurationManager.AppSettings[env + Constants.HOSTNAME];
            Env = ConfigurationManager.AppSettings[env + Constants.ENV];

            AppCenterKey = ConfigurationManager.AppSettings[env + Constants.APPCENTERKEY];
            AgoraAppId = ConfigurationManager.AppSettings[env + Constants.AGORAAPPID];
            ApiKey = ConfigurationManager.AppSettings[env + Constants.APIKEY];
            ApiSecret = ConfigurationManager.AppSettings[env + Constants.APISECRET];
            TaltalixCloudApiBaseUrl = ConfigurationManager.AppSettings[env + Constants.JIOCLOUDAPIBASEURL];
            UploadTejDriveCloudApiBaseUrl = ConfigurationManager.AppSettings[env + Constants.UPLOADTEJDRIVECLOUDAPIBASEURL];
            JiocloudApiKey = ConfigurationManager.AppSettings[env + Constants.JIOCLOUDAPIKEY];
            TaltalixCloudApiSecret = ConfigurationManager.AppSettings[env + Constants.JIOCLOUDAPISECRET];
            // The popup is shown for every environment except exactly "Pro"; the comparison is
            // case-sensitive, so "pro" still shows it.
            ShowEnvironmentSelectionPopup = !(env == "Pro");
            // Unlike the keys above, this key has no environment prefix, so the value is the same
            // in every environment.
            TaltalixCloudDeleteApiBaseUrl = ConfigurationManager.AppSettings[Constants.JIOCLOUDDELETEAPIBASEURL];

            // HostName fills the {0} placeholder of the base URL template. If ApiBaseUrl is null,
            // as when the count check skipped loading it, String.Format throws
            // ArgumentNullException.
            ConfigApi = String.Format(ApiBaseUrl, HostName);
            ApiAddress = String.Format(ApiBaseUrl, HostName);
            wsSocketAddress = String.Format(SocketBaseUrl, HostName);
            // The cloud and other address pairs are plain copies of the addresses just built, so
            // they follow each environment switch.
            CloudApiAddress = ApiAddress;
            CloudwsSocketAddress = wsSocketAddress;
            OTTApiAddress = ApiAddress;
            OTTwsSocketAddress = wsSocketAddress;

            // Pushing the addresses into Constants lets code that reads its endpoint fields,
            // rather than this class, see the newly selected environment.
            Constants.BaseEndPoint = ApiAddress;
            Constants.WSEndPoint = wsSocketAddress;
            Constants.TaltalixCloudBaseEndPoint = TaltalixCloudApiBaseUrl;
            Constants.UploadTejDriveCloudApiBaseUrl = UploadTejDriveCloudApiBaseUrl;
        }
    }
}
