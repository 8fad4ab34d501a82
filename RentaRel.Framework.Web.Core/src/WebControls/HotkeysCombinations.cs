/*
 * Enumerates key combinations for the IHotkeys bindHotkey and unbindHotkey overloads, grouped as
 * plain keys, then Ctrl, Alt and Shift combinations. No member has an explicit value, so each
 * member's number is its position.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core.Resources;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum HotkeysCombinations
    {
        /// <summary>
        /// Plain keys start at Esc = 0, and the group runs through NumLock = 28.
        /// </summary>
        Esc,
        F1,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12,
        Backspace,
        Tab,
        CapsLock,
        Return,
        Space,
        Insert,
        Home,
        PageUp,
        Delete,
        End,
        PageDown,
        Up,
        Left,
        Down,
        Right,
        NumLock,

        // Ctrl oraz Esc
        Ctrl_Esc,
        /// <summary>
        /// Ctrl_Esc takes 29, so Ctrl_1 is 30; the Ctrl digits run from 1 to 9, then 0.
        /// </summary>
        Ctrl_1,
        Ctrl_2,
        Ctrl_3,
        Ctrl_4,
        Ctrl_5,
        Ctrl_6,
        Ctrl_7,
        Ctrl_8,
        Ctrl_9,
        Ctrl_0,
        Ctrl_Backspace,
        Ctrl_Tab,
        Ctrl_Return,
        Ctrl_Space,
        Ctrl_Insert,
        Ctrl_Home,
        Ctrl_PageUp,
        Ctrl_Delete,
        Ctrl_End,
        Ctrl_PageDown,
        Ctrl_Up,
        Ctrl_Left,
        Ctrl_Down,
        Ctrl_Right,
        /// <summary>
        /// Letters follow keyboard row order rather than the alphabet: the Q row, then the A row,
        /// then the Z row.
        /// </summary>
        Ctrl_Q,
        Ctrl_W,
        Ctrl_E,
        Ctrl_R,
        Ctrl_T,
        Ctrl_Y,
        Ctrl_U,
        Ctrl_I,
        Ctrl_O,
        Ctrl_P,
        Ctrl_A,
        Ctrl_S,
        Ctrl_D,
        Ctrl_F,
        Ctrl_G,
        Ctrl_H,
        Ctrl_J,
        Ctrl_K,
        Ctrl_L,
        Ctrl_Z,
        Ctrl_X,
        Ctrl_C,
        Ctrl_V,
        Ctrl_B,
        Ctrl_N,
        Ctrl_M,

        // Alt
        Alt_Tab,
        /// <summary>
        /// Alt_Tab is 80 and only nine Alt letters are listed; other Alt letters are absent here,
        /// and the string overloads of IHotkeys accept a combination as text.
        /// </summary>
        Alt_E,
        Alt_O,
        Alt_A,
        Alt_S,
        Alt_L,
        Alt_Z,
        Alt_X,
        Alt_C,
        Alt_N,

        //Shift
        Shift_Return,
        /// <summary>
        /// Shift_Return is 90, so Shift_Right, the last member, is 96; inserting a member anywhere
        /// shifts every later number.
        /// </summary>
        Shift_Tab,
        Shift_Space,
        Shift_Up,
        Shift_Left,
        Shift_Down,
        Shift_Right

        
    }


}
