/*
 * Declares an internal attribute, repeatable on classes, structs, enums or interfaces, that
 * records one contract type.
 */
using System;

namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
internal sealed class RequiredMemberAttribute : Attribute
{
    public Type RequiredContract { get; set; }
}
