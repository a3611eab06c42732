using DorriVo.Constant;
using System.Configuration;

namespace DorriVo.Common
{
    /// <summary>
    /// The app.config settings of BaseAppConfigSettings under the names the client reads, plus the
    /// cloud logging keys and the environment switch that also tells listeners.
    /// </summary>
    public abstract class AppConfigSettings : BaseAppConfigSettings
    {
        public static string WsSocketAddress => wsSocketAddress;
        public static string JioCloudApiSecret => TaltalixCloudApiSecret;
        public static string CloudLoggingAPIKey => ConfigurationManager.AppSettings[Constants.CloudLoggingAPIKey];
        public static string CloudLoggingIndex => ConfigurationManager.AppSettings[Constants.CloudLoggingIndex];
        public static string CloudLoggingEndUri => ConfigurationManager.AppSettings[Constants.CloudLoggingEndUri];

        /// <summary>
        /// Switches every endpoint to the named environment, records it as the current one and
        /// raises BaseGlobalVariables.OnEnvironmentChangeEvent.
        /// </summary>
        public static void EnvChange(string env)
        {
            BaseEnvChange(env);
            BaseGlobalVariables.Instance.CurrentEnvironment = env;
            BaseGlobalVariables.RaiseEnvironmentChange();
        }
    }
}
