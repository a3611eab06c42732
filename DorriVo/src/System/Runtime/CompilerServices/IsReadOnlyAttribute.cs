/*
 * Declares an empty, internal, sealed attribute type in System.Runtime.CompilerServices.
 */
namespace System.Runtime.CompilerServices
{
    internal sealed class IsReadOnlyAttribute : Attribute { }
}
