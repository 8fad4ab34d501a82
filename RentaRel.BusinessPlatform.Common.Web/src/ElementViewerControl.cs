/*
 * Provides per-request named counters and an abstract web control base for element viewers.
 * GlobalSequences keeps its counters in HttpContext.Items, so each HTTP request gets its own set.
 * ElementViewerControl bridges the untyped viewer interface to typed abstract members by casting.
 * It resets every counter before each untyped DisplayElement call, so sequences restart for each
 * displayed element, and it renders no outer tag of its own.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Common.Web
{
    public static class GlobalSequences
    {
        private static readonly string CountersKey = "_GlobalSequences_Counters_";

        private static System.Collections.Concurrent.ConcurrentDictionary<string, int> Counters
        {
            get
            {
                // Needs a current request; outside one HttpContext.Current is null and this access
                // throws.
                var counters = System.Web.HttpContext.Current.Items[CountersKey]
                          as System.Collections.Concurrent.ConcurrentDictionary<string, int>;
                if (counters == null)
                {
                    counters = new System.Collections.Concurrent.ConcurrentDictionary<string, int>();
                    System.Web.HttpContext.Current.Items[CountersKey] = counters;
                }
                return counters;
            }
        }

        public static int GetNext(string key)
        {
            // The first call for a key stores and returns 0; later calls return 1, 2 and so on
            // until ClearAll.
            return Counters.AddOrUpdate(key, s => 0, (s, i) => i + 1);
        }

        public static void ClearAll()
        {
            Counters.Clear();
        }
    }

    public abstract class ElementViewerControl<TR, TS>: WebControl, IElementViever<TR, TS>
        where TR : EventArgNavigation
        where TS : IElementState
    {
        public IDynamicContextProvider ContextProvider { get; set; }

        public abstract void AdjustState(TS state);

        public abstract TS SnapshotState();

        public abstract string Title { get; }

        public abstract void DisplayElement(TR navigationData);

        private IVbpBasePage _appPage;
        /// <summary>
        /// Cast on first access and cached; throws InvalidCastException if the hosting page does
        /// not implement IVbpBasePage.
        /// </summary>
        public IVbpBasePage AppPage => _appPage ?? (_appPage = (IVbpBasePage)Page);

        void IElementViewer.AdjustState(IElementState state)
        {
            // A state of another type throws InvalidCastException.
            AdjustState((TS) state);
        }

        IElementState IElementViewer.SnapshotState()
        {
            return SnapshotState();
        }

        public void DisplayElement(EventArgNavigation navigationData)
        {
            // Clearing first means GetNext calls made while displaying this element start again at
            // 0.
            GlobalSequences.ClearAll();
            DisplayElement((TR)navigationData);
        }

        /// <summary>
        /// This override and the one below drop the tag WebControl would wrap around the content,
        /// so only the inner output is rendered.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            //Leave it blank
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            //Leave it blank
        }
    }
}
