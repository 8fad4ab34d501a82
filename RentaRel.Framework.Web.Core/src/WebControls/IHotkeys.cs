/*
 * Hotkey registry that binds and unbinds JavaScript function names to key combinations.
 * Combinations are given as HotkeysCombinations values or as strings, optionally with event type,
 * input suppression and callback-parameter flags. Registered entries are exposed through
 * HotkeysItems.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.ObjectModel;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;


namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IHotkeys
    {
        Collection<IHotkeysItem> HotkeysItems { get; }


        /// <summary>
        /// The enum overload takes no event type or flags; use a string overload for those.
        /// </summary>
        void bindHotkey(HotkeysCombinations a_eHotkeysCombination, string a_strHotkeysFunction);

        void bindHotkey(string a_strHotkeysCombination, string a_strHotkeysFunction);

        void bindHotkey(string a_strHotkeysCombination, string a_strHotkeysFunction, HotkeysEventType a_eHotkeysEventType);

        void bindHotkey(string a_strHotkeysCombination, string a_strHotkeysFunction, bool a_bDisableInInputs);

        void bindHotkey(string a_strHotkeysCombination, string a_strHotkeysFunction, HotkeysEventType a_eHotkeysEventType, bool a_bDisableInInputs);

        void bindHotkey(string a_strHotkeysCombination, string a_strHotkeysFunction, HotkeysEventType a_eHotkeysEventType, bool a_bDisableInInputs, bool a_bCallbackWithParam);

        /// <summary>
        /// The unbind overloads mirror the first three bindHotkey forms; none takes the input or
        /// callback flags.
        /// </summary>
        void unbindHotkey(HotkeysCombinations a_eHotkeysCombination, string a_strHotkeysFunction);

        void unbindHotkey(string a_strHotkeysCombination, string a_strHotkeysFunction);

        void unbindHotkey(string a_strHotkeysCombination, string a_strHotkeysFunction, HotkeysEventType a_eHotkeysEventType);

    }
}
