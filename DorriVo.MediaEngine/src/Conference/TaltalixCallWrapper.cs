using DorriVo.Common;
using DorriVo.MediaEngine.Conference.Agora;

namespace DorriVo.MediaEngine.Conference
{
    /// <summary>
    /// This class is responsible to initialize the wrapper.
    /// </summary>
    public class TaltalixCallWrapper
    {
        #region Private members 
     
        private static IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "TaltalixCallWrapper" };
        /// <summary>
        /// Stays null until Initialize runs, and becomes null again after Uninitialize.
        /// </summary>
        private static ITaltalixCommonVideoWrapper taltalixAgoraConnectorWrapper = null;
        #endregion

        #region Constructor & destructor 
 
        protected TaltalixCallWrapper()
        {
        }
        #endregion

        #region Publice methods

        /// <summary>
        /// This function returns the instance of the connector requested.
        /// </summary>
        /// <returns> the connector. </returns>
        public static ITaltalixCommonVideoWrapper GetInstance()
        {
            // Returns null before Initialize or after Uninitialize, so callers must check for
            // null.
            return taltalixAgoraConnectorWrapper;
        }

        /// <summary>
        /// Initializes the Agora connector and subscribes it to connector switch events.
        /// Other API will not work if this function is not invoked at the start of the application.
        /// Should be invoked once.
        /// </summary>
        public static void Initialize()
        {
            taltalixAgoraConnectorWrapper = AgoraConnectorWrapper.GetInstance();
            // Each call adds another subscription. Calling Initialize twice makes
            // ConnectorSwitch_Changed run twice for each switch.
            BaseGlobalVariables.ConnectorSwitchEvent += taltalixAgoraConnectorWrapper.ConnectorSwitch_Changed;
        }

        #endregion

        #region Uninitialize

        /// <summary>
        /// Clears the connector instances.
        /// </summary>
        public static void Uninitialize()
        {
            Logger.Instance.Info(_entityIdentification, "Begin clear!", isLogInRelease: true, methodName: nameof(Uninitialize));
            if (taltalixAgoraConnectorWrapper != null)
            {
                // The ConnectorSwitchEvent subscription is not removed here, so the static event
                // keeps a reference to the disposed wrapper.
                taltalixAgoraConnectorWrapper.Dispose();
                taltalixAgoraConnectorWrapper = null;
            }

            Logger.Instance.Info(_entityIdentification, "End clear!", isLogInRelease: true, methodName: nameof(Uninitialize));
        }
        #endregion
    }
}
