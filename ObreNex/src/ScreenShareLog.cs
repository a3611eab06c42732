/*
 * Writes screen-share log lines through one static TraceSource named ScreenShareSource, prefixing
 * each with a timestamp, a level and the entity name. Errors raised while logging go to
 * CommonUtility.TrackError instead of being thrown.
 */
using DorriVo.Common;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace ObreNex
{
    public class ScreenShareLog : IScreenShareLog
    {
        private static readonly TraceSource _screenShareLog = new TraceSource("ScreenShareSource");
        public ScreenShareLog()
        {

        }

        public void WriteToLog(string log)
        {
            _screenShareLog?.WriteLine(log);
        }

        /// <summary>
        /// Drops the line when the message is empty or the entity has no name. CallerMemberName
        /// supplies the calling method, so a call from OnTimedEventInitialized writes
        /// "&lt;time&gt;: Info: AgoraConnector: OnTimedEventInitialized: Connector is initialised".
        /// </summary>
        public void MediaInfo(IEntityIdentification entityIdentification, string msg,
          [CallerMemberName] string memberName = "")
        {
            try
            {
                if (string.IsNullOrEmpty(msg) || entityIdentification == null ||
                    string.IsNullOrEmpty(entityIdentification.EntityName))
                {
                    return;
                }

                // The time is local, from DateTime.Now, and the trailing +00:00 is fixed text.
                _screenShareLog?.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff +00:00")}: " +
                    $"{"Info"}: {entityIdentification.EntityName}: " +
                    $"{memberName}: {msg}");
            }
            catch (Exception ex)
            {
                CommonUtility.TrackError(ex);
            }
        }

        /// <summary>
        /// Unlike MediaInfo, it writes even an empty message and has no member name field.
        /// </summary>
        public void MediaError(IEntityIdentification entityIdentification, string msg)
        {
            try
            {
                if (entityIdentification == null || string.IsNullOrEmpty(entityIdentification.EntityName))
                {
                    return;
                }

                _screenShareLog?.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff +00:00")}: " +
                    $"{"ERROR"}: {entityIdentification.EntityName}: {msg}");
            }
            catch (Exception ex)
            {
                CommonUtility.TrackError(ex);
            }
        }
    }
}
