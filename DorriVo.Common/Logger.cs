using DorriVo.Constant;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace DorriVo.Common
{
    /// <summary>
    /// Application log. Entries are buffered and flushed every LoggingTimeout milliseconds: with
    /// bulk logging on they go as a LogCollection message to the bulk logging service (which rolls
    /// the file by size), otherwise straight to the dated file. Info entries that are not marked
    /// for release are written only when the Logging setting is on. Media entries go to the
    /// Agora log file. LogInfoMessage and LogException write at once, bypassing the bulk service,
    /// which logs its own work through them.
    /// </summary>
    public sealed class Logger
    {
        private static readonly Lazy<Logger> _instance = new Lazy<Logger>(() => new Logger());
        public static Logger Instance => _instance.Value;

        private readonly object _sync = new object();
        private List<LogModel> _appLogs = new List<LogModel>();
        private List<LogModel> _mediaLogs = new List<LogModel>();
        private readonly Timer _flushTimer;
        private AppConfig _appConfig = new AppConfig();

        private Logger()
        {
            _flushTimer = new Timer(_ => Flush(false), null, Timeout.Infinite, Timeout.Infinite);
            Configure(_appConfig);
        }

        /// <summary>
        /// Takes the file names, folders, size and flush interval from the app configuration.
        /// </summary>
        public void Configure(AppConfig appConfig)
        {
            if (appConfig?.NORVITROLoggingConfig == null)
            {
                return;
            }
            _appConfig = appConfig;
            var interval = Math.Max(appConfig.NORVITROLoggingConfig.LoggingTimeout, 100);
            _flushTimer.Change(interval, interval);
        }

        public void Info(IEntityIdentification entityIdentification, string message, bool isLogInRelease = false,
            [CallerMemberName] string methodName = "")
        {
            if (isLogInRelease || AppConfigSettings.Logging)
            {
                Add(_appLogs, Constants.LOGINFO, entityIdentification, methodName, message, null);
            }
        }

        public void LogInfoMessage(IEntityIdentification entityIdentification, string message, [CallerMemberName] string methodName = "")
            => Add(null, Constants.LOGINFO, entityIdentification, methodName, message, null);

        public void LogWarningMessage(IEntityIdentification entityIdentification, string message, [CallerMemberName] string methodName = "")
            => Add(_appLogs, Constants.LOGWARN, entityIdentification, methodName, message, null);

        public void LogError(IEntityIdentification entityIdentification, string message, [CallerMemberName] string methodName = "")
            => Add(_appLogs, Constants.LOGERROR, entityIdentification, methodName, message, null);

        public void LogException(IEntityIdentification entityIdentification, Exception ex, [CallerMemberName] string methodName = "")
            => Add(null, Constants.LOGERROR, entityIdentification, methodName, ex?.Message, ex);

        public void Error(IEntityIdentification entityIdentification, Exception ex, [CallerMemberName] string methodName = "")
            => Add(_appLogs, Constants.LOGERROR, entityIdentification, methodName, ex?.Message, ex);

        public void Error(IEntityIdentification entityIdentification, string message, [CallerMemberName] string methodName = "")
            => Add(_appLogs, Constants.LOGERROR, entityIdentification, methodName, message, null);

        public void Error(IEntityIdentification entityIdentification, string message, Exception ex, [CallerMemberName] string methodName = "")
            => Add(_appLogs, Constants.LOGERROR, entityIdentification, methodName, message, ex);

        /// <summary>
        /// Error with the analytics category and action of the failed user action.
        /// </summary>
        public void Error(IEntityIdentification entityIdentification, string eventCategory, string eventAction, Exception ex,
            string uri = null, [CallerMemberName] string methodName = "")
            => Add(_appLogs, Constants.LOGERROR, entityIdentification, methodName,
                $"{eventCategory} {eventAction}{(string.IsNullOrEmpty(uri) ? string.Empty : " uri: " + uri)} {ex?.Message}", ex);

        /// <summary>
        /// Error for a failed request: the response text with the address, category, action and
        /// payload that produced it.
        /// </summary>
        public void Error(IEntityIdentification entityIdentification, string response, string uri, string eventCategory,
            string eventAction, string payload = null, [CallerMemberName] string methodName = "")
            => Add(_appLogs, Constants.LOGERROR, entityIdentification, methodName,
                $"{eventCategory} {eventAction} uri: {uri} response: {response} payload: {payload}", null);

        public void MediaInfo(IEntityIdentification entityIdentification, string message, bool isLogInRelease = false,
            [CallerMemberName] string callerMethodName = "")
        {
            if (isLogInRelease || AppConfigSettings.Logging)
            {
                Add(_mediaLogs, Constants.LOGINFO, entityIdentification, callerMethodName, message, null);
            }
        }

        public void MediaError(IEntityIdentification entityIdentification, string message, [CallerMemberName] string callerMethodName = "")
            => Add(_mediaLogs, Constants.LOGERROR, entityIdentification, callerMethodName, message, null);

        /// <summary>
        /// Writes whatever is still buffered straight to the files; called when the app exits or
        /// crashes, when a background flush would not finish.
        /// </summary>
        public void OnExitWriteLogDataToFile() => Flush(true);

        private void Add(List<LogModel> target, string level, IEntityIdentification entityIdentification, string methodName,
            string message, Exception ex)
        {
            var log = new LogModel
            {
                EntityName = entityIdentification?.EntityName,
                DateTime = DateTime.Now.ToString(Constants.NORVITROLogTimeFormat),
                LogLevel = level,
                LogMessage = $"{methodName}: {message}",
                LogException = ex
            };
            if (target == null)
            {
                Send(new List<LogModel> { log }, _appConfig.NORVITROLoggingConfig, true);
                return;
            }
            lock (_sync)
            {
                target.Add(log);
            }
        }

        private void Flush(bool writeDirectly)
        {
            List<LogModel> appLogs, mediaLogs;
            lock (_sync)
            {
                appLogs = _appLogs;
                mediaLogs = _mediaLogs;
                _appLogs = new List<LogModel>();
                _mediaLogs = new List<LogModel>();
            }
            Send(appLogs, _appConfig.NORVITROLoggingConfig, writeDirectly);
            Send(mediaLogs, _appConfig.AgoraLogConfig ?? _appConfig.NORVITROLoggingConfig, writeDirectly);
        }

        private void Send(List<LogModel> logs, NorvitroLogging config, bool writeDirectly)
        {
            if (logs.Count == 0)
            {
                return;
            }
            var collection = new LogCollection(logs)
            {
                LogFileName = config.FileName,
                DatePattern = config.FileDatePattern,
                LogFolder = config.Folder
            };
            if (_appConfig.IsBulkLogEnabled && !writeDirectly)
            {
                Messenger.Default.Send(collection);
                return;
            }
            try
            {
                lock (_flushTimer)
                {
                    var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        _appConfig.DorriVoLogFolderName, collection.LogFolder);
                    Directory.CreateDirectory(folder);
                    var text = new StringBuilder();
                    foreach (var log in logs)
                    {
                        text.Append($"{log.DateTime} {log.LogLevel} {log.EntityName} - \t{log.LogMessage}");
                        if (log.LogException != null)
                        {
                            text.Append(Environment.NewLine).Append(log.LogException);
                        }
                        text.Append(Environment.NewLine);
                    }
                    // Shared so the bulk logging service can read the file while rolling it.
                    using (var stream = new FileStream(Path.Combine(folder, $"{collection.LogFileName}_{DateTime.Today.ToString(collection.DatePattern)}.log"),
                        FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(text.ToString());
                    }
                }
            }
            catch (IOException)
            {
                // A log file locked by another process loses this batch; logging never throws.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
