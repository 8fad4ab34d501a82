/*
 * One hotkey binding as held in IHotkeys.HotkeysItems: a combination string, a JavaScript
 * function, the event type, input and callback flags, and a settable Triggers string collection.
 */
using System.Collections.ObjectModel;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IHotkeysItem
    {
        string HotkeysCombination { get; set; }

        string HotkeysFunctionJS { get; set; }

        HotkeysEventType HotkeysEventType { get; set; }

        bool DisableInInput { get; set; }

        bool CallbackWithParam { get; set; }

        Collection<string> Triggers { get; set; }
    }
}
