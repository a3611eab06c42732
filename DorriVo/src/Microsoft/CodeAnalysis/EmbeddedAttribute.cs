/*
 * Declares an empty, internal, sealed attribute in the Microsoft.CodeAnalysis namespace.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute { }
}
