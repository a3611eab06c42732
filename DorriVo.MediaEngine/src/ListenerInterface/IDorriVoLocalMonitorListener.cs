/*
 * Receives local monitors one at a time, plus a single clear-all signal.
 */
using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoLocalMonitorListener
    {
        void OnLocalMonitorAdded(IDorriVoLocalMonitor localMonitor);

        void OnLocalMonitorsClearAll();
    }

}
