/*
 * Marked obsolete: a menu holding a menu control and a refresh method.
 */
using System;

namespace RentaRel.Framework.Menu
{
    [Obsolete("Porzucony")]
    public interface IMenu
    {
        IMenuControl MenuControl { get; set; }

        void MenuRefresh();
    }
}
