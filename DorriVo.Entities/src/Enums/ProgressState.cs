/*
 * Progress stages in order: prepare, setup, then success or failure.
 */
namespace DorriVo.Entities.Enums
{
    public enum ProgressState
    {
        Prepare,
        Setup,
        Success,
        Failure
    }
}
