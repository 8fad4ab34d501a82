using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.archITekt.Core.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	/// <summary>
	/// EventArgs for the FieldRelation data changed events.
	/// </summary>
	public class FieldRelationDataEventArgs : EventArgs
	{
		/// <summary>
		/// Readonly and set only by the four-argument constructor, so the three-argument form
		/// leaves NewValue null and handlers cannot replace the value afterwards.
		/// </summary>
		private readonly object m_oNewValue;

		/// <summary>
		/// Data element of the data which was changed.
		/// </summary>
		public IDataElement Element { get; set; }

		/// <summary>
		/// Control's id of the data which was changed (the data source (field) which by changing these one changed event happen).
		/// </summary>
		public string DataSource { get; set; }

		/// <summary>
		/// User announcement of the specific control.
		/// </summary>
		public DynamicValue<string> UserAnnouncement { get; set; }

		/// <summary>
		/// New value in further processing.
		/// </summary>
		public object NewValue
		{
			// Has no setter, unlike the other properties; a handler can read the new value but
			// only Continue, the element or the announcement can be changed.
			get { return m_oNewValue; }
		}

		/// <summary>
		/// Calling Control object containing this data.
		/// </summary>
		public WebBaseControl CallingControl { get; set; }

		/// <summary>
		/// An EventArgs object for the FieldRelation data changed events.
		/// </summary>
		public FieldRelationDataEventArgs(DynamicValue<string> a_strUserAnnouncement, IDataElement a_iElement, string a_strDataSource, object a_oNewValue) :
			this(a_strUserAnnouncement, a_iElement, a_strDataSource)
		{
			// Runs after the chained constructor has set UserAnnouncement, Element and DataSource.
			m_oNewValue = a_oNewValue;
		}

		/// <summary>
		/// External methods communicate we can do this operation or stop?
		/// </summary>
		public bool Continue { get; set; } = true;

		/// <summary>
		/// An EventArgs object for the FieldRelation data changed events.
		/// </summary>
		public FieldRelationDataEventArgs(DynamicValue<string> a_strUserAnnouncement, IDataElement a_iElement, string a_strDataSource)
		{
			// Arguments are stored as given; null is not rejected here.
			UserAnnouncement = a_strUserAnnouncement;
			Element = a_iElement;
			DataSource = a_strDataSource;
		}
	}
}
