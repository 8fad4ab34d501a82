/*
 * In-grid editor with three members keyed by row ID, column data field and edit type:
 * CreateControl, FillData and SaveData, the last returning a string.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IGridEditControl
    {
        void CreateControl(string a_rowId, string a_columnDataField, string a_columnEditType);

        void FillData(string a_rowId, string a_columnDataField, string a_columnEditType);

        string SaveData(string a_rowId, string a_columnDataField, string a_columnEditType);
    }
}
