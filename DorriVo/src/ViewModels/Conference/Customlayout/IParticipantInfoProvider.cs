/*
 * Reports whether a participant id is pinned and whether no remote tiles exist.
 */
using DorriVo.Entities.Enums;


namespace NORVITRO.ViewModels.Conference.Customlayout
{
    public interface IParticipantInfoProvider
    {
        bool IsPinned(string id);
        bool NoRemoteTiles();

    }
}
