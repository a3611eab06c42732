/*
 * MVVM Light view-model base that gives subclasses a shortcut to the BaseGlobalVariables
 * singleton.
 */
using GalaSoft.MvvmLight;
using DorriVo.Common;

namespace DorriVo.MediaEngine.Shared
{
    public class BaseModel : ViewModelBase
    {
          protected BaseGlobalVariables GlobalInstance => BaseGlobalVariables.Instance;
    }
}
