/*
 * Base description of one navigation target: a path, query parameters defaulting to empty, a title
 * defaulting to NO TITLE, and a tab width.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Controls.Navigation
{
	/// <summary>
	/// Klasa stanowi bazową klasę dla obiektów nawigacyjnych.
	/// </summary>
	public class BaseNavigateControl
	{
	    public string QueryParams { get; set; } = string.Empty;
	    public string Title { get; set; } = "NO TITLE";

	    public BaseNavigateControl()
		{
		}

		public BaseNavigateControl(string path)
		{
		    Path = path;
        }

		public string Path { get; set; }
			
		public string TabWidth { get; set; }
	}
}
