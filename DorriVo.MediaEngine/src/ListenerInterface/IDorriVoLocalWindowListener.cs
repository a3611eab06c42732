/*
 * Receives local share windows one at a time, plus a single clear-all signal.
 */
using DorriVo.MediaEngine.Interfaces;

namespace DorriVo.MediaEngine.ListenerInterface
{
    public interface IDorriVoLocalWindowListener
    {
        void OnLocalWindowShareAdded(IDorriVoLocalWindow localWindowShare);

        void OnLocalWindowsClearAll();

    }
}
