/*
 * Adds nothing to RootViewModel and constructs its base with a null dialog service.
 */
using NORVITRO.Core;

namespace NORVITRO.ViewModels.Conference
{
    public class HostViewModel : RootViewModel
    {
        public HostViewModel() : base(null)
        {
        }
    }
}
