/*
 * Declares an empty class with no members, fields or constructors.
 */
namespace DorriVo.Entities
{
    public class DialOutVCModel
    {
    }
}
