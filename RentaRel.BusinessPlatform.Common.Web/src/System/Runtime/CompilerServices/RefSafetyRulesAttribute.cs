/*
 * Internal attribute for modules that stores an integer in Version; it may be used once per module
 * and is not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        public RefSafetyRulesAttribute(int ver)
        {
            Version = ver;
        }
    }
}
