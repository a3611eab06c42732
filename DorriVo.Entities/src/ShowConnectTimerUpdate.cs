/*
 * Declares a class with only an empty constructor and no data, so an instance carries only its
 * type.
 */
using GalaSoft.MvvmLight;

namespace DorriVo.Entities
{
    public class ShowConnectTimerUpdate
    {
        // Region : Constructor
        public ShowConnectTimerUpdate()
        {

        }

    }
}
