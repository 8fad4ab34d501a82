/*
 * Defines what a list control exposes to the pages that host it: identity, selection, saved state,
 * display modes, lifecycle events and assignment of an SQL query. SqlSetResult is the outcome that
 * TrySetSqlQuery returns instead of a bool.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Core;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;

using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Lists.Web.Interfaces
{
    public enum SqlSetResult
    {
        QueryIsEmpty,
        IsNotSqlList,
        Success
    }

    public interface ICustomList : IFilterParent
    {
        ActionDataPanel ActionPanel { get;}

        object ListId { get; set; }

        /// <summary>
        /// The obsolete message, in Polish, says this returns only the checked items and ignores
        /// the panel choice of whole page or all items; it points callers to SelectedElements.
        /// </summary>
        [System.Obsolete("Właściwość zwraca tylko zaznaczone elementy. Nie bierze pod uwagę opcji zaznaczonej w panelu pod listą (cała strona, wszyskie elementy). Zamiast niej proszę używać SelectedElements.")]
        object SelectedItemId { get; set; }

        string[] SelectedRowIndexes { get; }

        /// <summary>
        /// This property is write-only, so callers can set the flag but never read it through this
        /// interface.
        /// </summary>
        bool ListInitializedManually { set; }

        [System.Obsolete]
        ICustomListState ListStateInfo { get; set; }

        ICustomListState State { get; }
        ICustomListState SnapshotState();
        /// <summary>
        /// Use this method to set list state to pass information from higher level pages
        /// </summary>
        void InitializeList(ICustomListState a_ilistState);

        event System.EventHandler<ActionDataEventArgs> NavigableClick;

        event System.EventHandler<ActionDataEventArgs> ListPreRenderStart;
        event System.EventHandler<ActionDataEventArgs> ResetStart;
        event System.EventHandler<ActionDataEventArgs> ResetEnd;
        event System.EventHandler<ActionDataEventArgs> SearchStart;
        event System.EventHandler<ActionDataEventArgs> SearchEnd;
        DisplayMode DisplayMode { get; set; }

        DisplayMode PreviousDisplayMode { get; set; }

        DynamicValue<VersionId> Right { get; }
        bool LoadGridOnStart { get; set; }
        bool FillOnStart { get; set; }
        List<string> GetTabOrderSortedControlIds();
        /// <summary>
        /// Being nullable gives a third value, null, besides rendered and not rendered.
        /// </summary>
        bool? WasRendered { get; set; }

        SqlSetResult TrySetSqlQuery(string a_sqlQuery);

	}
}
