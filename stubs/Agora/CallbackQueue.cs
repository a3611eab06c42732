using System;
using System.Threading.Tasks;

namespace agora.rtc
{
    /// <summary>
    /// Runs an engine's callbacks one after another on a pool thread, in the order they were
    /// posted, the way the SDK calls its handlers off the caller's thread.
    /// </summary>
    internal sealed class CallbackQueue
    {
        private readonly object _lock = new object();
        private Task _last = Task.CompletedTask;

        public void Post(Action callback)
        {
            lock (_lock)
            {
                _last = _last.ContinueWith(_ => callback(), TaskScheduler.Default);
            }
        }
    }
}
