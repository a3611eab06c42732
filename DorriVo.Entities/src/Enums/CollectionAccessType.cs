/*
 * Access levels numbered 0, 1, 2 and 6, with the last two values set explicitly.
 */
namespace DorriVo.Entities.Enums
{
    public enum CollectionAccessType
    {
        None,
        Read,
        ModifyExistingContent = 2,
        UpdatedContent = 6
    }
}
