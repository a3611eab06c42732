namespace DorriVo.ModelLayer.Sutra
{
    /// <summary>
    /// The room-controller bridge as the locator registers it; nothing calls it through this
    /// interface: its work is done by the Messenger handlers TaltalixRoomModel registers when
    /// it is created.
    /// </summary>
    public interface ITaltalixRoomModel
    {
    }
}
