/*
 * Client roles with explicit values: broadcaster 1 and audience 2; 0 has no name.
 */
namespace DorriVo.Entities.Enums
{
    public enum TaltalixClientRoleType
    {
        CLIENT_ROLE_BROADCASTER = 1,
        CLIENT_ROLE_AUDIENCE = 2
    }
}
