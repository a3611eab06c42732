/*
 * Base view model on MvvmLight's ViewModelBase that gives subclasses the shared
 * BaseGlobalVariables.Instance as GlobalInstance.
 */
using DorriVo.Common;

namespace NORVITRO.ModelLayer
{
    public class BaseModel : GalaSoft.MvvmLight.ViewModelBase
    {
        protected BaseGlobalVariables GlobalInstance
        {
            get { return BaseGlobalVariables.Instance; }
        }
    }
}
