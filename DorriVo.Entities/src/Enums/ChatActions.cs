/*
 * Names chat screen states and selections, such as grid selection, visible panels and whether
 * inviting is enabled.
 */
namespace DorriVo.Entities.Enums
{
    public enum ChatActions
    {
        IsStarredGridSelected,
        IsPersonalInfoVisible,
        IsRecentGridSelected,
        SelectedChatThread,
        IsShowContactRequestsVisible,
        ExternalContactsRequests,
        IsInviteEnabled
    }
}
