/*
 * A control holding a nullable boolean that can also take texts, register custom events and
 * receive extra classes.
 */
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView {
    public interface IBoolControl : System.Web.UI.IPostBackEventHandler {
        /// <summary>
        /// Nullable, so null gives a third state next to true and false.
        /// </summary>
        bool? TypedValue { get; set; }
        string AdditionalText { get; set; }
        string Description { get; set; }
        string EmptyValueText { get; set; }
        string ClientID { get; }
        bool ReadOnly { get; set; }
        /// <summary>
        /// Extending IPostBackEventHandler also obliges implementers to provide RaisePostBackEvent.
        /// </summary>
        event System.EventHandler PostBackHandler;
        void RegisterCustomEvents(List<CustomEvent> customEvents);
        void AddClass(params string[] classes);
    }
}
