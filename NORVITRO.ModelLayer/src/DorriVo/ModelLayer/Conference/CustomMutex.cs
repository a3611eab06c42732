/*
 * Wraps a System.Threading.Mutex so callers can serialize work while logging, under a name they
 * pass in, when each thread enters and releases.
 */
using DorriVo.Common;
using DorriVo.ModelLayer.Conference.Interfaces;
using System.Threading;

namespace DorriVo.ModelLayer.Conference
{
    public class CustomMutex : ICustomMutex
    {
        /// <summary>
        /// One mutex per instance, so only callers sharing this object exclude each other.
        /// </summary>
        private readonly Mutex _mutex = new Mutex();
        private static readonly IEntityIdentification entityIdentification = new EntityIdentification() { EntityName = "CustomMutex" };
        public CustomMutex()
        {

        }
        public void WaitOne(string name)
        {
            // Logged before waiting, so the entry marks arrival, not acquisition.
            Logger.Instance.Info(entityIdentification, string.Format("{0} thread has entered", name), isLogInRelease: false, methodName: "WaitOne");
            this._mutex.WaitOne();
        }

        public void ReleaseMutex(string name)
        {
            // Must run on the thread that acquired the mutex, or Mutex throws.
            this._mutex.ReleaseMutex();
            Logger.Instance.Info(entityIdentification, string.Format("{0} thread has released", name), isLogInRelease: false, methodName: "ReleaseMutex");
        }
    }
}
