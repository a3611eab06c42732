/*
 * Names four assertion checks: true, false, null and not null.
 */
namespace DorriVo.Entities.Enums
{
    public enum AssertionConditionType
    {
        IS_TRUE,
        IS_FALSE,
        IS_NULL,
        IS_NOT_NULL
    }
}
