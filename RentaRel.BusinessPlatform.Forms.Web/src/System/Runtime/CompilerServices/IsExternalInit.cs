/*
 * Empty type whose presence lets init-only setters, such as IsOptional nearby, compile.
 */
namespace System.Runtime.CompilerServices
{
    internal static class IsExternalInit
    {
    }
}
