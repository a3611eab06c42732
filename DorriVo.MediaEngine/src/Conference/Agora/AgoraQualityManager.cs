/*
 * Tracks the participants of a call and decides, for each remote video tile shown, whether to
 * request Agora's high or low stream. It also stores the latest Agora statistics and smooths local
 * network-quality reports into a stable level. Joined users, visible tiles and their requested
 * stream type, audio-only users, screen sharers, the active speaker and the layout are guarded by
 * one semaphore. The remote, RTC and local video stats are guarded by a second semaphore. Neither
 * semaphore is reentrant, so the stream-type helpers that take the lock are always called before
 * the caller acquires it. ProcessLocalNetworkQuality feeds consecutive-report counters, and the
 * two events publish the resulting level.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using agora.rtc;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Models;

namespace DorriVo.MediaEngine.Conference.Agora
{
    internal class AgoraQualityManager : ITaltalixCallStatsObjectProvider
    {
        /// <summary>
        /// Identity passed to every Logger call so that errors from this class are tagged with its
        /// name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(AgoraQualityManager) };
        /// <summary>
        /// Raised only when the smoothed level differs from CurrentQuality, after CurrentQuality
        /// has been updated.
        /// </summary>
        public event TaltalixConnectorEvents.OnNetworkQualityChange NetworkInfoQualityChange;
        /// <summary>
        /// Raised on every ProcessLocalNetworkQuality call with the smoothed level, even when it
        /// has not changed.
        /// </summary>
        public event TaltalixConnectorEvents.OnNetworkQualityDetected NetworkBarQualityChange;

        /// <summary>
        /// Starts at Good and is changed only by ProcessLocalNetworkQuality; Clear leaves it
        /// untouched.
        /// </summary>
        public DorriVo.Entities.Enums.NetworkQualityType CurrentQuality { get; private set; } = DorriVo.Entities.Enums.NetworkQualityType.Good;

        /// <summary>
        /// Holds 0 until SetActiveSpeaker is called, and again after Clear.
        /// </summary>
        private uint _activeSpeaker = 0;
        /// <summary>
        /// True while _usersSharingScreen is non-empty; only StartStopScreenReceive recomputes it.
        /// </summary>
        private bool _screenReceiveOn = false;
        private bool _whiteboardOn = false;
        /// <summary>
        /// Counters of consecutive reports in each class. Each CheckNetwokQuality update zeroes the
        /// other two, so at most one of them is nonzero at a time.
        /// </summary>
        private int _goodQuality = 0;
        private int _poorQuality = 0;
        private int _badQuality = 0;

        /// <summary>
        /// True when the local camera or the microphone is not private. If the wrapper instance is
        /// null, both default to private and the result is false, so send quality is then ignored.
        /// </summary>
        private bool _isAudioVideoOn
        {
            get
            {
                return !(TaltalixCallWrapper.GetInstance()?.CameraPrivacy ?? true) || !(TaltalixCallWrapper.GetInstance()?.MicrophonePrivacy ?? true);
            }
        }
        /// <summary>
        /// Keys are the users in the call; the value is always true. Its count, not the visible
        /// count, drives the three-or-fewer rule in GetShowUserStreamType.
        /// </summary>
        private readonly Dictionary<uint, bool> _activeUserMap = new Dictionary<uint, bool>();
        /// <summary>
        /// Visible tiles mapped to the stream type last requested for each; GetUserStats reports
        /// this as the requested quality.
        /// </summary>
        private readonly Dictionary<uint, agora.rtc.REMOTE_VIDEO_STREAM_TYPE> _visibleUserMap= new Dictionary<uint, agora.rtc.REMOTE_VIDEO_STREAM_TYPE>();
        private readonly Dictionary<uint, bool> _audioOnlyModeUsers = new Dictionary<uint, bool>();
        private readonly Dictionary<uint, bool> _usersSharingScreen = new Dictionary<uint, bool>();
        /// <summary>
        /// Guards all user, tile, speaker and layout state. SemaphoreSlim is not reentrant, so code
        /// holding it must not call a method that waits on it again.
        /// </summary>
        private readonly SemaphoreSlim _singleThreadAccess = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Separate lock for the stats fields, so stats updates never wait behind tile changes.
        /// </summary>
        private readonly SemaphoreSlim _singleThreadStatsAccess = new SemaphoreSlim(1, 1);

        private readonly Dictionary<uint, RemoteVideoStats> _userStats = new Dictionary<uint, RemoteVideoStats>();
        private RtcStats _rtcStats = new RtcStats();
        private LocalVideoStats _localVideoStats = new LocalVideoStats();
        /// <summary>
        /// Gallery at construction, but Clear sets None. Under None, GetShowUserStreamType leaves
        /// new tiles LOW when more than three users are in the call.
        /// </summary>
        private LayoutType _currentLayout = LayoutType.GalleryView;

        /// <summary>
        /// Adding an id that is already present overwrites the entry, so the user is counted once.
        /// </summary>
        public void AddUser(uint userId)
        {
            try
            {
                _singleThreadAccess.Wait();
                _activeUserMap[userId] = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AddUser));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
        }

        public void RemoveUser(uint userId)
        {
            try
            {
                _singleThreadAccess.Wait();
                if (_activeUserMap.ContainsKey(userId))
                {
                    _activeUserMap.Remove(userId);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RemoveUser));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
            // Called after the lock is released because RemoveAudioOnlyUser waits on the same
            // semaphore. Visible-tile and screen-share entries are changed only through HideUser
            // and StartStopScreenReceive.
            RemoveAudioOnlyUser(userId);
        }

        private int GetTotalUsers()
        {
            int count = 0;
            try
            {
                _singleThreadAccess.Wait();
                count = _activeUserMap.Count;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetTotalUsers));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
            return count;
        }

        /// <summary>
        /// When resetAllUserToLow comes back true, every previously visible user has been set to
        /// LOW in the map. The caller can then re-request those streams.
        /// </summary>
        public agora.rtc.REMOTE_VIDEO_STREAM_TYPE ShowUser(uint userId, bool prime, out bool resetAllUserToLow)
        {
            return AddOrUpdateUser(userId, prime, true, out resetAllUserToLow);
        }

        /// <summary>
        /// addOrUpdate is true for a newly shown tile and false for re-rating one already shown;
        /// only the gallery rule treats the two differently.
        /// </summary>
        private agora.rtc.REMOTE_VIDEO_STREAM_TYPE AddOrUpdateUser(uint userId, bool prime, bool addOrUpdate, out bool resetAllUserToLow)
        {
            agora.rtc.REMOTE_VIDEO_STREAM_TYPE streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
            resetAllUserToLow = false;
            try
            {
                // Computed before Wait because GetShowUserStreamType takes the same semaphore
                // through GetTotalUsers, GetActiveSpeaker and GetVisibleUsersCount; calling it
                // while holding the lock would block forever.
                streamType = GetShowUserStreamType(userId, prime, addOrUpdate, out resetAllUserToLow);

                _singleThreadAccess.Wait();
                if (resetAllUserToLow)
                {
                    // The loop walks a copy of the keys so it can write into the map it is
                    // iterating.
                    var visibleUserList = new List<uint>(_visibleUserMap.Keys);
                    foreach (uint id in visibleUserList)
                    {
                        _visibleUserMap[id] = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
                    }
                }
                // Written after the reset so the user's own type wins. Example in gallery: four
                // tiles visible, a fifth is shown, the count of 4 triggers the reset, all four
                // become LOW, and the new one is LOW too.
                _visibleUserMap[userId] = streamType;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AddOrUpdateUser));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
            return streamType;
        }

        /// <summary>
        /// Re-rates a user without a reset. In gallery with four visible it returns HIGH; with five
        /// it returns LOW. The reset flag is discarded because this path never sets it.
        /// </summary>
        public agora.rtc.REMOTE_VIDEO_STREAM_TYPE UpdateVisibleUser(uint userId, bool prime)
        {
            bool resetAllUserToLow;
            return AddOrUpdateUser(userId, prime, false, out resetAllUserToLow);
        }

        public void HideUser(uint userId, out bool resetAllUserHigh)
        {
            resetAllUserHigh = false;
            try
            {
                // Decided before the user is removed, so the count it sees still includes the
                // hidden tile. Example in gallery: five visible, one hidden, so the remaining four
                // are set HIGH.
                resetAllUserHigh = GetHideUserStreamType();

                _singleThreadAccess.Wait();
                if (resetAllUserHigh)
                {
                    var visibleUserList = new List<uint>(_visibleUserMap.Keys);
                    foreach (uint id in visibleUserList)
                    {
                        _visibleUserMap[id] = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_HIGH;
                    }
                }
                // Hiding a user that is not visible still applies any reset above.
                if (_visibleUserMap.ContainsKey(userId))
                {
                    _visibleUserMap.Remove(userId);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(HideUser));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
        }

        /// <summary>
        /// Returns a copy that callers can iterate without the lock; returns null only when an
        /// exception was logged.
        /// </summary>
        public Dictionary<uint, agora.rtc.REMOTE_VIDEO_STREAM_TYPE> GetVisibleUsers()
        {
            Dictionary<uint, agora.rtc.REMOTE_VIDEO_STREAM_TYPE> users = null;
            try
            {
                _singleThreadAccess.Wait();
                users = new Dictionary<uint, agora.rtc.REMOTE_VIDEO_STREAM_TYPE>(_visibleUserMap);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetVisibleUsers));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
            return users;
        }

        /// <summary>
        /// Reads both flags without the semaphore.
        /// </summary>
        internal bool IsRemoteScreenShareOn()
        {
            return _screenReceiveOn || _whiteboardOn;
        }

        /// <summary>
        /// Users with no visible tile report LOW.
        /// </summary>
        private agora.rtc.REMOTE_VIDEO_STREAM_TYPE GetVisibleUserRequestedQuality(uint userId)
        {
            agora.rtc.REMOTE_VIDEO_STREAM_TYPE streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
            try
            {
                _singleThreadAccess.Wait();
                if (_visibleUserMap.ContainsKey(userId))
                {
                    streamType = _visibleUserMap[userId];
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetVisibleUserRequestedQuality));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
            return streamType;
        }

        /// <summary>
        /// Only affects tiles rated afterwards in ActiveSpeakerView; existing map entries are not
        /// re-rated here.
        /// </summary>
        public void SetActiveSpeaker(uint userId)
        {
            try
            {
                _singleThreadAccess.Wait();
                _activeSpeaker = userId;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetActiveSpeaker));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
        }

        public uint GetActiveSpeaker()
        {
            uint userId = 0;
            try
            {
                _singleThreadAccess.Wait();
                userId = _activeSpeaker;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetActiveSpeaker));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
            return userId;
        }

        /// <summary>
        /// Audio-only state is only reported in GetUserStats; stream selection does not consult it.
        /// </summary>
        public void AddAudioOnlyUser(uint userId)
        {
            try
            {
                _singleThreadAccess.Wait();
                _audioOnlyModeUsers[userId] = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(AddAudioOnlyUser));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
        }

        public void RemoveAudioOnlyUser(uint userId)
        {
            try
            {
                _singleThreadAccess.Wait();
                if (_audioOnlyModeUsers.ContainsKey(userId))
                {
                    _audioOnlyModeUsers.Remove(userId);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(RemoveAudioOnlyUser));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
        }

        public bool IsUserAudioOnly(uint userId)
        {
            bool audioOnly = false;
            try
            {
                _singleThreadAccess.Wait();
                if (_audioOnlyModeUsers.ContainsKey(userId))
                {
                    audioOnly = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(IsUserAudioOnly));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
            return audioOnly;
        }

        /// <summary>
        /// Starting twice for the same id counts once, and stopping an unknown id is ignored. The
        /// screen-receive flag then follows whether any sharer remains.
        /// </summary>
        public void StartStopScreenReceive(uint userId, bool bStartStop)
        {
            try
            {
                _singleThreadAccess.Wait();
                if (bStartStop)
                {
                    _usersSharingScreen[userId] = true;
                }
                else if (_usersSharingScreen.ContainsKey(userId))
                {
                    _usersSharingScreen.Remove(userId);
                }
                if (_usersSharingScreen.Count > 0)
                {
                    _screenReceiveOn = true;
                }
                else
                {
                    _screenReceiveOn = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(StartStopScreenReceive));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
        }

        /// <summary>
        /// Set without the semaphore, unlike the screen-share flag.
        /// </summary>
        public void StartStopWhiteboardStatus(bool bStartStop)
        {
            _whiteboardOn = bStartStop;
        }

        /// <summary>
        /// Resets layout to None, not to GalleryView. Quality counters, CurrentQuality, and the RTC
        /// and local stats survive. Per-user stats are cleared after the state lock is released, so
        /// the two locks are never held together.
        /// </summary>
        public void Clear()
        {
            try
            {
                _singleThreadAccess.Wait();
                _activeUserMap.Clear();
                _visibleUserMap.Clear();
                _audioOnlyModeUsers.Clear();
                _usersSharingScreen.Clear();
                _activeSpeaker = 0;
                _currentLayout = LayoutType.None;
                _screenReceiveOn = false;
                _whiteboardOn = false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(Clear));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
            ClearStats();
        }

        private void ClearStats()
        {
            try
            {
                _singleThreadStatsAccess.Wait();
                _userStats.Clear();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ClearStats));
            }
            finally
            {
                _singleThreadStatsAccess.Release();
            }
        }

        private int GetVisibleUsersCount()
        {
            int count = 0;
            try
            {
                _singleThreadAccess.Wait();
                count = _visibleUserMap.Count;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetVisibleUsersCount));
            }
            finally
            {
                _singleThreadAccess.Release();
            }
            return count;
        }

        /// <summary>
        /// Existing map entries keep their types until each user is shown or updated again.
        /// </summary>
        public void ChangeLayout(LayoutType newLayout)
        {
            _currentLayout = newLayout;
        }

        /// <summary>
        /// Rules are applied in priority order. With three or fewer joined users every tile is
        /// HIGH, even during screen share or whiteboard. Otherwise sharing forces LOW, and then the
        /// layout decides.
        /// </summary>
        private agora.rtc.REMOTE_VIDEO_STREAM_TYPE GetShowUserStreamType(uint userId, bool prime, bool addOrUpdate, out bool resetAllUserToLow)
        {
            resetAllUserToLow = false;
            agora.rtc.REMOTE_VIDEO_STREAM_TYPE streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
            if (GetTotalUsers() <= 3)
            {
                return agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_HIGH;
            }
            if (_screenReceiveOn || _whiteboardOn)
            {
                return agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
            }
            switch (_currentLayout)
            {
                case LayoutType.BigTileView:
                    {
                        streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_HIGH;
                    }
                    break;
                case LayoutType.ActiveSpeakerView:
                    // The active speaker and any tile the caller marks as prime get HIGH; everyone
                    // else gets LOW.
                    if (GetActiveSpeaker() == userId || prime)
                    {
                        streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_HIGH;
                    }
                    else
                    {
                        streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
                    }
                    break;
                case LayoutType.GalleryView:
                    {
                        // first 4 user high remaining low
                        streamType = UserStreamTypeGallery(addOrUpdate, out resetAllUserToLow);
                    }
                    break;
                case LayoutType.PiPView:
                    {
                        // All user as low
                        streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
                    }
                    break;
                // None keeps the default of LOW.
                case LayoutType.None:
                    {
                    }
                    break;
                default:
                    break;
            };
            return streamType;
        }

        /// <summary>
        /// The visible count excludes the new user when adding and normally includes it when
        /// updating. Adding with 0–3 visible gives HIGH, with exactly 4 gives LOW plus a reset of
        /// the rest, and with more gives LOW. Updating gives HIGH up to 4 and LOW above.
        /// </summary>
        private agora.rtc.REMOTE_VIDEO_STREAM_TYPE UserStreamTypeGallery(bool addOrUpdate, out bool resetAllUserToLow)
        {
            resetAllUserToLow = false;
            agora.rtc.REMOTE_VIDEO_STREAM_TYPE streamType;
            int totalUser = GetVisibleUsersCount();
            if (addOrUpdate)
            {
                if (totalUser == 4)
                {
                    resetAllUserToLow = true;
                    streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
                }
                else if (totalUser > 4)
                {
                    streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
                }
                else
                {
                    streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_HIGH;
                }
            }
            else
            {
                if (totalUser <= 4)
                {
                    streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_HIGH;
                }
                else
                {
                    streamType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;
                }
            }
            return streamType;
        }

        /// <summary>
        /// Returns true only in GalleryView, with no screen share or whiteboard, when exactly five
        /// tiles are visible before removal; that is the reverse of the reset that happens when a
        /// fifth tile is added.
        /// </summary>
        private bool GetHideUserStreamType()
        {
            bool resetAllUserHigh = false;
            if (_screenReceiveOn || _whiteboardOn)
            {
                return resetAllUserHigh;
            }
            switch (_currentLayout)
            {
                case LayoutType.BigTileView:
                    break;
                case LayoutType.ActiveSpeakerView:
                    break;
                case LayoutType.GalleryView:
                    {
                        if (GetVisibleUsersCount() == 5)
                        {
                            resetAllUserHigh = true;
                        }
                    }
                    break;
                case LayoutType.PiPView:
                    break;
                case LayoutType.None:
                    break;
                default:
                    break;
            };
            return resetAllUserHigh;
        }

        /// <summary>
        /// The newest report for a uid replaces the older one. Entries are removed only by Clear.
        /// </summary>
        public void UpdateRemoteVideoStats(RemoteVideoStats remoteVideoStats)
        {
            try
            {
                _singleThreadStatsAccess.Wait();
                _userStats[remoteVideoStats.uid] = remoteVideoStats;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateRemoteVideoStats));
            }
            finally
            {
                _singleThreadStatsAccess.Release();
            }
        }

        /// <summary>
        /// The uid is parsed as a decimal uint. If parsing throws, the error is logged and the
        /// lookup continues with userId 0. A user with no stored stats gets an empty UserCallStats.
        /// The state lock is taken and released before the stats lock, never nested.
        /// </summary>
        public UserCallStats GetUserStats(string uid)
        {
            UserCallStats userStats = null;
            uint userId = 0;
            bool audioOnly = false;
            agora.rtc.REMOTE_VIDEO_STREAM_TYPE requestedType = agora.rtc.REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_LOW;

            try
            {
                userId = uint.Parse(uid);
                audioOnly = IsUserAudioOnly(userId);
                requestedType = GetVisibleUserRequestedQuality(userId);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetUserStats));
            }

            try
            {
                _singleThreadStatsAccess.Wait();
                if (_userStats.ContainsKey(userId))
                {
                    userStats = new UserCallStats(
                            new Entities.ResponseModels.UserCallStatsModel()
                            {
                                Width = _userStats[userId].width,
                                Heigth = _userStats[userId].height,
                                FPS = _userStats[userId].decoderOutputFrameRate,
                                IsAudioOnly = audioOnly,
                                PacketLossRate = _userStats[userId].packetLossRate,
                                TotalFrozenTime = _userStats[userId].totalFrozenTime,
                                FrozenRate = _userStats[userId].frozenRate,
                                Requested = TaltalixEnumTypesMapper.GetMappedStreamQuality(requestedType),
                                Sq = TaltalixEnumTypesMapper.GetMappedStreamQuality(_userStats[userId].rxStreamType)
                            }
                        );
                }
                else
                {
                    userStats = new UserCallStats();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetUserStats));
            }
            finally
            {
                _singleThreadStatsAccess.Release();
            }
            return userStats;
        }

        public void UpdateRtcStats(RtcStats stats)
        {
            try
            {
                _singleThreadStatsAccess.Wait();
                _rtcStats = stats;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateRtcStats));
            }
            finally
            {
                _singleThreadStatsAccess.Release();
            }
        }

        /// <summary>
        /// Returns the stats constructed at field initialisation until UpdateRtcStats has been
        /// called.
        /// </summary>
        public agora.rtc.RtcStats GetRtcStats()
        {
            agora.rtc.RtcStats stats = new agora.rtc.RtcStats();
            try
            {
                _singleThreadStatsAccess.Wait();
                stats = _rtcStats;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetRtcStats));
            }
            finally
            {
                _singleThreadStatsAccess.Release();
            }
            return stats;
        }

        public void UpdateLocalVideoStats(LocalVideoStats stats)
        {
            try
            {
                _singleThreadStatsAccess.Wait();
                _localVideoStats = stats;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateLocalVideoStats));
            }
            finally
            {
                _singleThreadStatsAccess.Release();
            }
        }

        public agora.rtc.LocalVideoStats GetLocalVideoStats()
        {
            agora.rtc.LocalVideoStats stats = new agora.rtc.LocalVideoStats();
            try
            {
                _singleThreadStatsAccess.Wait();
                stats = _localVideoStats;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetLocalVideoStats));
            }
            finally
            {
                _singleThreadStatsAccess.Release();
            }
            return stats;
        }

        /// <summary>
        /// Counters are updated before the level is derived. Example from Good: five reports with
        /// receive POOR raise the bad counter to 5, the level becomes Bad, NetworkInfoQualityChange
        /// fires, and the counters restart from zero.
        /// </summary>
        public void ProcessLocalNetworkQuality(int txQuality, int rxQuality)
        {
            CheckNetwokQuality(txQuality, rxQuality);
            DorriVo.Entities.Enums.NetworkQualityType quality = SetNetworkQuality();
            NetworkBarQualityChange?.Invoke(quality);
            if (this.CurrentQuality != quality)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, string.Format("Changed from {0} to {1} quality", CurrentQuality, quality), nameof(ProcessLocalNetworkQuality));
                this.CurrentQuality = quality;

                NetworkInfoQualityChange?.Invoke(this.CurrentQuality);
            }
        }

        /// <summary>
        /// Both sides good adds to the good run. POOR or BAD on either side adds to the bad run.
        /// VBAD on either side adds to the poor run. Any other combination, such as an unknown send
        /// quality while media is on, leaves all counters unchanged.
        /// </summary>
        private void CheckNetwokQuality(int txQuality, int rxQuality)
        {
            QUALITY_TYPE recvQuality = (QUALITY_TYPE)rxQuality;
            QUALITY_TYPE sendQuality = (QUALITY_TYPE)txQuality;

            if (IsReceiveIsGood(recvQuality) && IsSendIsGood(sendQuality))
            {
                _goodQuality++;
                _poorQuality = 0;
                _badQuality = 0;
                // Returning here matters when one or no participant is present: receive counts as
                // good even for VBAD, so such a report joins the good run instead of the poor one.
                return;
            }
            else if (IsReceiveIsBad(recvQuality) || IsSendIsBad(sendQuality))
            {
                // Skipped when one side is VBAD, so that a report is counted only once, in the
                // poor run below.
                if (!IsPoorSignal(recvQuality, sendQuality))
                {
                    _badQuality++;
                    _goodQuality = 0;
                    _poorQuality = 0;
                }
            }
            if (IsPoorSignal(recvQuality, sendQuality))
            {
                _poorQuality++;
                _goodQuality = 0;
                _badQuality = 0;
            }
        }

        private bool IsReceiveIsGood(QUALITY_TYPE recvQuality)
        {
            // With one or zero participants, receive quality is always treated as good.
            return (DorriVoConstant.ParticipantCount <= 1 || recvQuality == QUALITY_TYPE.QUALITY_EXCELLENT || recvQuality == QUALITY_TYPE.QUALITY_GOOD);
        }

        private bool IsSendIsGood(QUALITY_TYPE sendQuality)
        {
            // When both camera and microphone are private, send quality never blocks a good
            // verdict.
            return (!_isAudioVideoOn || sendQuality == QUALITY_TYPE.QUALITY_EXCELLENT || sendQuality == QUALITY_TYPE.QUALITY_GOOD);
        }

        private bool IsSendIsBad(QUALITY_TYPE sendQuality)
        {
            return (_isAudioVideoOn && (sendQuality == QUALITY_TYPE.QUALITY_POOR || sendQuality == QUALITY_TYPE.QUALITY_BAD));
        }

        private bool IsReceiveIsBad(QUALITY_TYPE recvQuality)
        {
            return (recvQuality == QUALITY_TYPE.QUALITY_POOR || recvQuality == QUALITY_TYPE.QUALITY_BAD);
        }

        private bool IsPoorSignal(QUALITY_TYPE recvQuality, QUALITY_TYPE sendQuality)
        {
            return (recvQuality == QUALITY_TYPE.QUALITY_VBAD || (_isAudioVideoOn && sendQuality == QUALITY_TYPE.QUALITY_VBAD));
        }

        /// <summary>
        /// A level is adopted only once its run reaches its threshold (12 good, 5 bad or 5 poor)
        /// and it is not already current. Switching resets every run, so the next switch needs a
        /// full new run. If the current level's run keeps growing, it is not reset.
        /// </summary>
        private DorriVo.Entities.Enums.NetworkQualityType SetNetworkQuality()
        {
            DorriVo.Entities.Enums.NetworkQualityType currentQuality = CurrentQuality;
            if (IsGoodQuality() && CurrentQuality != DorriVo.Entities.Enums.NetworkQualityType.Good)
            {
                currentQuality = DorriVo.Entities.Enums.NetworkQualityType.Good;
                ResetQuality();
            }
            else if (IsBadQuality() && CurrentQuality != DorriVo.Entities.Enums.NetworkQualityType.Bad)
            {
                currentQuality = DorriVo.Entities.Enums.NetworkQualityType.Bad;
                ResetQuality();
            }
            else if (IsPoorQuality() && CurrentQuality != DorriVo.Entities.Enums.NetworkQualityType.Poor)
            {
                currentQuality = DorriVo.Entities.Enums.NetworkQualityType.Poor;
                ResetQuality();
            }
            return currentQuality;
        }

        private void ResetQuality()
        {
            this._poorQuality = 0;
            this._badQuality = 0;
            this._goodQuality = 0;
        }

        private bool IsBadQuality()
        {
            const int countForBad = 5;
            if (_badQuality >= countForBad)
            {
                return true;
            }

            return false;
        }

        private bool IsGoodQuality()
        {
            const int countForGood = 12;
            if (_goodQuality >= countForGood)
            {
                return true;
            }

            return false;
        }

        private bool IsPoorQuality()
        {
            const int countForPoor = 5;
            if (_poorQuality >= countForPoor)
            {
                return true;
            }

            return false;
        }
    }
}
