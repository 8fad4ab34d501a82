/*
 * Module-level attribute holding one integer version. It may appear once and is not inherited.
 */
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage( AttributeTargets.Module, AllowMultiple = false, Inherited = false )]
    sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;
        public RefSafetyRulesAttribute( int version ) { this.Version = version; }
    }
}
