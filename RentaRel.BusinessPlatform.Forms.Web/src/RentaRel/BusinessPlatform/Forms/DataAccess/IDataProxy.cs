/*
 * Contract for the data layer behind a web form. It exposes the current data element and its
 * record structure, and loads, saves, deletes and refreshes elements. Value reads and writes take
 * the calling control, a VtsPathWrapper path and an access context. GetDataSourceRelativeToContext
 * has overloads for string and VtsPathWrapper paths.
 */
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;

namespace RentaRel.BusinessPlatform.Forms.DataAccess
{
    public interface IDataProxy
    {
        IDataElement Element { get; }
        IRecordSpec DataStructure { get; }
        bool IsElementNew { get; }
        string DebuggerDisplay { get; }
        /// <summary>
        /// Besides the element id, loading takes the owning form, a precedent element, an audit
        /// flag and a business context string.
        /// </summary>
        void LoadElement(WebMainForm a_form, int a_elementId, DataElementInfo a_precedentElement, bool a_saveAuditInfo, string a_businessContext);
        void SetValue(IBaseControl a_callingControl, VtsPathWrapper a_dataSource, object a_value, IDataAccessContext a_context);
        T GetDescendant<T>(IBaseControl a_callingControl, VtsPathWrapper a_dataSource, IDataAccessContext a_context) where T : class;
        T GetAssociatedSchemaObject<T>(IDataBoundControl a_callingControl, IDataAccessContext a_context) where T : ISchemaObject;
        string GetDataSourceRelativeToContext(IBaseControl a_callingControl, string a_dataSource, IDataAccessContext a_context);
        VtsPathWrapper GetDataSourceRelativeToContext(IBaseControl a_callingControl, VtsPathWrapper a_dataSource, IDataAccessContext a_context);
        void DeleteElement(IDataElement a_elementToRemove);
        void SaveElement();
        void Refresh(IMainForm a_form);
    }
}
