namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Mode of operation in widget
	/// </summary>
	public enum eAccordingBehaviourType
	{
		/// <summary>
		/// Has the default content section open by a click on header
		/// </summary>
		NORMAL = 0,
		/// <summary>
		/// First section is closed by default. On mouse hover section is opened and on mouse leaving section it closes
		/// </summary>
		MENU
	}
}
