/*
 * Makes the debugger show any view model as its public properties in Name=Value form joined by |,
 * without quotes.
 */
using System.Diagnostics;
using System.Linq;

namespace RentaRel.Framework.Mvc.ViewModels
{
    [DebuggerDisplay("{DebuggerDisplay(),nq}")]
    public abstract class ViewModel 
    {
        protected virtual string DebuggerDisplay()
        {
            return string.Join(" | ", GetType().GetProperties().Select(pi => $"{pi.Name}={pi.GetValue(this, null)}"));
        }
    }
}
