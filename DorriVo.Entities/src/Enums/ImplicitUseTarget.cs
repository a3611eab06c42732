/*
 * Default equals Itself (1); WithMembers is Itself | Members, 1 | 2 = 3.
 */
namespace DorriVo.Entities.Enums
{
    public enum ImplicitUseTarget
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
