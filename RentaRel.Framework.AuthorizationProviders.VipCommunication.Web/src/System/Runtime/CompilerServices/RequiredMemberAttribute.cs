/*
 * Declares an attribute that can be applied repeatedly to classes, structs, enums and interfaces,
 * and carries a Type in RequiredContract.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface,
        AllowMultiple = true, Inherited = false)]
    internal sealed class RequiredMemberAttribute : Attribute
    {
        public Type RequiredContract { get; set; }
    }
}
