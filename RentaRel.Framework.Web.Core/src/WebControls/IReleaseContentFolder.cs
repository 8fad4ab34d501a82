namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs releaseContent folder
	/// </summary>
	public interface IReleaseContentFolder
	{
		/// <summary>
		/// Folder path the control reads released content from.
		/// </summary>
		string ReleaseContentFolder{get;}
	}
}
