/*
 * Polls call statistics every three seconds and reports through a callback whether the connection
 * should be treated as poor. ObserveConnectionState stores the callback and starts a timer whose
 * handler parses the connector's stats JSON, queues the four bitrates of the first room of the
 * first user, and, once the window is full, tests their averages against a bandwidth threshold and
 * a headroom rule. The callback runs on a thread-pool thread and receives true only for a poor
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using DorriVo.Common;
using DorriVo.Entities.ResponseModels;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Utilities;
using Newtonsoft.Json;

namespace NORVITRO.CustomControls
{
    public class ConnectionStateManager
    {
        #region Private Members
        /// <summary>
        /// Milliseconds; with ten samples each average spans about thirty seconds.
        /// </summary>
        private const int _connectionStateCheckInterval = 3000;
        private const string _tag = "ConnectionStateManager";
        private readonly ITaltalixCommonVideoWrapper _connector;
        private readonly Timer _connectionPingTimer;
        /// <summary>
        /// All four queues are always enqueued and dequeued together, so the count of this one
        /// stands for every one.
        /// </summary>
        private readonly Queue<long> _sendBitrateAvailableStatistics;
        private readonly Queue<long> _sendBitrateTotalStatistics;
        private readonly Queue<long> _receiveBitrateAvailableStatistics;
        private readonly Queue<long> _receiveBitrateTotalStatistics;
        private Action<bool> _connectionStatepPing;
        /// <summary>
        /// An average available bitrate at or below this, but above zero, counts as low.
        /// </summary>
        private const int _bandwidthThreshold = 250000;
        /// <summary>
        /// CountAverage divides by this constant instead of Count, which matches because averages
        /// are only taken when each queue holds exactly ten.
        /// </summary>
        private const int _queueCount = 10;
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "ConnectionStateManager"
        };
        #endregion

        #region Properties
        public bool IsCameraMuted { get; set; }
        public bool IsManualAudioOnly { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="taltalixCommonVideoWrapper">Connection wrapper object</param>
        public ConnectionStateManager(ITaltalixCommonVideoWrapper taltalixCommonVideoWrapper)
        {
            _connector = taltalixCommonVideoWrapper;
            _sendBitrateAvailableStatistics = new Queue<long>();
            _sendBitrateTotalStatistics = new Queue<long>();
            _receiveBitrateAvailableStatistics = new Queue<long>();
            _receiveBitrateTotalStatistics = new Queue<long>();

            _connectionPingTimer = new Timer();
            _connectionPingTimer.Interval = _connectionStateCheckInterval;
            _connectionPingTimer.Elapsed += OnTimerElapsed;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Callback which updates on connection change
        /// </summary>
        /// <param name="connectionStatePing"></param>
        public void ObserveConnectionState(Action<bool> connectionStatePing)
        {
            _connectionStatepPing = connectionStatePing;
            // Calling again just replaces the callback; Start on a running timer changes nothing.
            _connectionPingTimer.Start();
        }

        /// <summary>
        /// Stops the ConnectionState polling timer
        /// </summary>
        public void UnobserveConnectionState()
        {
            // Samples and callback are kept, so observing again resumes with the old window.
            _connectionPingTimer.Stop();

        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Calls on time elapsed periodically
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (IsManualAudioOnly) return;
            long sendBitrateAvailable = 0L;
            long sendBitrateTotal = 0L;
            long receiveBitrateAvailable = 0L;
            long receiveBitrateTotal = 0L;

            try
            {
                // Returning here, like the audio-only check, adds no sample and skips logging.
                if (!GlobalVariables.Instance.CallIsOn) return;

                // Missing stats give null instead of throwing; then, as after an exception, a zero
                // sample is still queued.
                var uStats = JsonConvert.DeserializeObject<ConnectorStats>(_connector.GetStatsJson())?.UserStats?.FirstOrDefault();
                var i = uStats?.RoomStats?.FirstOrDefault();

                if (i != null)
                {
                    sendBitrateAvailable = i.SendBitRateAvailable;
                    sendBitrateTotal = i.SendBitRateTotal;
                    receiveBitrateAvailable = i.ReceiveBitRateAvailable;
                    receiveBitrateTotal = i.ReceiveBitRateTotal;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.StackTrace);
            }
            Logger.Instance.Info(_entityIdentification, $"{_tag} :: sendBitrateAvailable: {sendBitrateAvailable} ,receiveBitrateAvailable: {receiveBitrateAvailable}");
            //figure out the state
            if (_sendBitrateAvailableStatistics.Count < _queueCount)
            {
                EnqueueBitrates(sendBitrateAvailable, sendBitrateTotal, receiveBitrateAvailable, receiveBitrateTotal);
            }
            else
            {
                DequeueBitrates();
                EnqueueBitrates(sendBitrateAvailable, sendBitrateTotal, receiveBitrateAvailable, receiveBitrateTotal);

                sendBitrateAvailable = CountAverage(_sendBitrateAvailableStatistics);
                sendBitrateTotal = CountAverage(_sendBitrateTotalStatistics);
                receiveBitrateAvailable = CountAverage(_receiveBitrateAvailableStatistics);
                receiveBitrateTotal = CountAverage(_receiveBitrateTotalStatistics);

                // Only bad and not good enough reports true; enough headroom, or no bad reading,
                // reports false.
                if (IsConnectionBad(sendBitrateAvailable, sendBitrateTotal, receiveBitrateAvailable))
                {
                    if (IsConnectionGoodEnough(sendBitrateAvailable, sendBitrateTotal, receiveBitrateAvailable, receiveBitrateTotal))
                    {
                        _connectionStatepPing(false);
                    }
                    else
                    {
                        _connectionStatepPing(true);
                    }
                }
                else
                {
                    _connectionStatepPing(false);
                }
            }
        }

        /// <summary>
        /// Determine If the Connection is Good Enough or Not 
        /// </summary>
        /// <param name="sendBitrateAvailable"></param>
        /// <param name="sendBitrateTotal"></param>
        /// <param name="receiveBitrateAvailable"></param>
        /// <param name="receiveBitrateTotal"></param>
        /// <returns></returns>
        private bool IsConnectionGoodEnough(long sendBitrateAvailable, long sendBitrateTotal, long receiveBitrateAvailable, long receiveBitrateTotal)
        {
            // With incoming traffic both directions need available at least twice total: send
            // total 80000 against 200000 available passes (160000 ≤ 200000), 120000 fails (240000
            // > 200000). Without it only the send side is checked.
            if (receiveBitrateTotal > 0 && receiveBitrateTotal * 2 <= receiveBitrateAvailable && sendBitrateTotal * 2 <= sendBitrateAvailable)
            {
                return true;
            }
            if (receiveBitrateTotal <= 0 && sendBitrateTotal * 2 <= sendBitrateAvailable)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determine if the Connection is Bad
        /// </summary>
        /// <param name="sendBitrateAvailable"></param>
        /// <param name="sendBitrateTotal"></param>
        /// <param name="receiveBitrateAvailable"></param>
        /// <returns></returns>
        private bool IsConnectionBad(long sendBitrateAvailable, long sendBitrateTotal, long receiveBitrateAvailable)
        {
            // With the camera muted or nothing being sent, only incoming bandwidth is judged.
            if (IsCameraMuted || sendBitrateTotal == 0)
            {
                // An average of 0, as from missing stats, is never bad.
                return receiveBitrateAvailable <= _bandwidthThreshold && receiveBitrateAvailable > 0;
            }
            // Otherwise either direction being low is enough: send available 200000 with receive
            // available 0 is bad.
            return sendBitrateAvailable <= _bandwidthThreshold && sendBitrateAvailable > 0 || receiveBitrateAvailable <= _bandwidthThreshold &&
                receiveBitrateAvailable > 0;
        }

        /// <summary>
        /// Counts the Average value of the corresponding queue
        /// </summary>
        /// <param name="queue"></param>
        /// <returns></returns>
        private long CountAverage(Queue<long> queue)
        {
            return queue.Sum() / _queueCount;
        }
        #endregion

        #region Queue Manipulation
        /// <summary>
        /// Enqueues all the Bitrates stats
        /// </summary>
        /// <param name="sendBitrateAvailable"></param>
        /// <param name="sendBitrateTotal"></param>
        /// <param name="receiveBitrateAvailable"></param>
        /// <param name="receiveBitrateTotal"></param>
        private void EnqueueBitrates(long sendBitrateAvailable, long sendBitrateTotal, long receiveBitrateAvailable, long receiveBitrateTotal)
        {
            _sendBitrateAvailableStatistics.Enqueue(sendBitrateAvailable);
            _sendBitrateTotalStatistics.Enqueue(sendBitrateTotal);
            _receiveBitrateAvailableStatistics.Enqueue(receiveBitrateAvailable);
            _receiveBitrateTotalStatistics.Enqueue(receiveBitrateTotal);
        }

        /// <summary>
        /// Dequuues all the Bitrates stats
        /// </summary>
        private void DequeueBitrates()
        {
            _sendBitrateAvailableStatistics.Dequeue();
            _sendBitrateTotalStatistics.Dequeue();
            _receiveBitrateAvailableStatistics.Dequeue();
            _receiveBitrateTotalStatistics.Dequeue();
        }
        #endregion
    }
}
