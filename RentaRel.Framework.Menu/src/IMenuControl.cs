/*
 * Marked obsolete: a control exposing the collection of menu items.
 */
using System;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Menu
{
    [Obsolete("Porzucony")]
    public interface IMenuControl
    {
        Collection<IMenuItem> Items { get; }
    }
}
