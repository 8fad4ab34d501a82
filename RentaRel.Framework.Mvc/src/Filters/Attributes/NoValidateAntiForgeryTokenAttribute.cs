using System;

namespace RentaRel.Framework.Mvc.Filters.Attributes
{
    /// <summary>
    /// Marks an action that deliberately takes no anti-forgery token, so the security diagnostics
    /// do not report it as missing ValidateAntiForgeryToken.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class NoValidateAntiForgeryTokenAttribute : Attribute
    {
    }
}
