/*
 * Carries a single Pip flag, which is false on a new instance.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class LocalSharingOn
    {
        public bool Pip { get; set; }
    }
}
