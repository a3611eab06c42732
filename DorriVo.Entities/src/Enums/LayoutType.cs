/*
 * Layout modes, with None at value 4 rather than 0, so the default is BigTileView.
 */
namespace DorriVo.Entities.Enums
{
    public enum LayoutType
    {
        BigTileView,
        GalleryView,
        ActiveSpeakerView,
        PiPView,
        None,
        WhiteBoard,
        TOGGLE,
        CONTACT_LIST
    }
}
