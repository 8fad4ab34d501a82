/*
 * Grid column that formats decimals with group separators and two decimals, showing a resource
 * text for null, DBNull and zero.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml.Serialization;

using RentaRel.BusinessPlatform.Guts.Resources.Lang;

namespace RentaRel.BusinessPlatform.Guts.Web.UI.WebControls.VDataGridColumns
{
	public class ValueColumn : BoundColumn
	{
		//resources
		public string TextForNULL 
		{
			get { return  m_strTextForNULL; }
			set 
			{ 
				m_strTextForNULL = value;
				// Rebuilds the format so its zero section tracks the new text; the empty negative
				// section makes negatives use the first section with a minus sign.
				m_strFormatString = String.Format("###,##0.00;;{0}", m_strTextForNULL);
			}
		}
		private string m_strTextForNULL =  Resources.Lang.Guts.Brak;
		private string m_strFormatString = String.Format("###,##0.00;;{0}", Resources.Lang.Guts.Brak);

		public ValueColumn():base(){ }

		protected override string FormatDataValue(object a_dataValue)
		{
			if( a_dataValue == System.DBNull.Value || a_dataValue == null )
				return m_strTextForNULL;
			else
				return ((decimal)a_dataValue).ToString(m_strFormatString);

		}

		public override void Initialize()
		{
			base.Initialize ();
		}

	}

}
