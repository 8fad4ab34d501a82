/*
 * Marks a type, possibly several times, with a contract type. Derived types do not inherit the
 * mark.
 */
using System;

namespace System.Runtime.CompilerServices
{
  [AttributeUsage( AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = true, Inherited = false )]
  internal sealed class RequiredMemberAttribute : Attribute
  {
    public Type RequiredContract { get; set; }
  }
}
