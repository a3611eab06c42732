using System.ComponentModel;
using System.Threading;

namespace NORVITRO.Core
{
    /// <summary>
    /// Background worker that names its thread and carries a token source, so an upload or preview
    /// awaited inside DoWork can be cancelled along with the worker.
    /// </summary>
    public class DorriVoBackgroundWorker : BackgroundWorker
    {
        public string ThreadName { get; set; }

        public CancellationTokenSource CancellationToken { get; set; }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // A pool thread can be named only once.
            if (Thread.CurrentThread.Name == null && !string.IsNullOrEmpty(ThreadName))
            {
                Thread.CurrentThread.Name = ThreadName;
            }

            base.OnDoWork(e);
        }
    }
}
