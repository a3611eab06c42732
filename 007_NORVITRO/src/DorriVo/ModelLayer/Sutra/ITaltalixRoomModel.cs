namespace DorriVo.ModelLayer.Sutra
{
    /// <summary>
    /// The room-controller bridge as the locator registers it; its work is done by the Messenger
    /// handlers TaltalixRoomModel registers when it is created.
    /// </summary>
    public interface ITaltalixRoomModel
    {
        System.Threading.Tasks.Task DirectCallCommand(DorriVo.Common.InterProcess.DTO.SutraToDorriVo sutraToDorriVo);
    }
}
