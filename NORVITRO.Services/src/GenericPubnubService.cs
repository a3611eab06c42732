/*
 * Subscribes to one PubNub broadcast channel and tracks whether the connection is live. Connect
 * builds a client from the app-config keys and attaches a TaltalixSubscribeCallback whose
 * connection event updates Connected, then starts the subscription. Because of this, Connected
 * changes later, when the callback fires, not when Connect returns. A one-permit semaphore lets
 * only one Connect run at a time, and a failure is logged with Connected set to false.
 */
using DorriVo.Common;
using DorriVo.Constant;
using PubnubApi;
using System;
using System.Threading.Tasks;
using NORVITRO.Services.Interfaces;

namespace NORVITRO.Services
{
    public class GenericPubnubService : IGenericPubnubService
    {
        /// <summary>
        /// The single permit means a second caller of Connect waits until the first one has
        /// released the lock.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _semaphoreLock = new System.Threading.SemaphoreSlim(1, 1);
        private static readonly IEntityIdentification _pubnubServiceentityIdentification = new EntityIdentification { EntityName = nameof(GenericPubnubService) };

        public GenericPubnubService()
        {
        }

        public bool Connected { get; private set; }

        private void onConnectionEstablished(PNStatusCategory status)
        {
            Logger.Instance.Info(_pubnubServiceentityIdentification,
                $"Pubnub Generic Connection Status {status}",
                true,
                nameof(onConnectionEstablished));

            // Only the connected and reconnected categories set this to true. Any other status,
            // such as a disconnect, sets it to false.
            Connected = status == PNStatusCategory.PNConnectedCategory
                || status == PNStatusCategory.PNReconnectedCategory;
        }

        public async Task Connect()
        {
            try
            {
                await _semaphoreLock.WaitAsync();

                var taltalixSubCallback = new TaltalixSubscribeCallback();
                taltalixSubCallback.onConnectionEstablished += onConnectionEstablished;

                // The same string serves as both the configuration AuthKey and the client's auth
                // token.
                var pubnub = new Pubnub(GetPNConfiguration("broadcastEventChannel-178914523-234567"));
                pubnub.SetAuthToken("broadcastEventChannel-178914523-234567");
                pubnub.AddListener(taltalixSubCallback);

                // Execute starts the subscription. Its outcome arrives later through the listener,
                // not as a return value.
                pubnub.Subscribe<string>().Channels(new[]
                {
                   "broadcastEventChannel"
                }).Execute();

                Logger.Instance.Info(_pubnubServiceentityIdentification, $"Connecting to pubnub generic\r\n", false, nameof(Connect));
            }
            catch (Exception e)
            {
                Connected = false;
                Logger.Instance.LogError(_pubnubServiceentityIdentification, " Exception : " + e.ToString(),
                    nameof(Connect));
            }
            finally
            {
                _semaphoreLock.Release();
            }
        }

        /// <summary>
        /// Secure turns on TLS. Both keys are read through a null-conditional, so they are null
        /// when no AppConfig is loaded. Message bodies are logged only when
        /// AppConfigSettings.Logging is on.
        /// </summary>
        private PNConfiguration GetPNConfiguration(string authKey)
        {
            return new PNConfiguration
            {
                Secure = true,
                PublishKey = BaseGlobalVariables.Instance.AppConfig?.PubNubPublishKey,
                SubscribeKey = BaseGlobalVariables.Instance.AppConfig?.PubNubSubscribeKey,
                AuthKey = authKey,
                ReconnectionPolicy = PNReconnectionPolicy.LINEAR,
                Origin = "realtime.videomeet.example",
                LogVerbosity = AppConfigSettings.Logging ? PNLogVerbosity.BODY : PNLogVerbosity.NONE,
                PubnubLog = new PlatformPubnubLog()
            };
        }
    }
}
