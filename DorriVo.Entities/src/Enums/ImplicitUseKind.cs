/*
 * Bit values for kinds of implicit use; Default combines Access, Assign and
 * InstantiatedWithFixedConstructorSignature: 1 | 2 | 4 = 7.
 */
namespace DorriVo.Entities.Enums
{
    public enum ImplicitUseKind
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }
}
