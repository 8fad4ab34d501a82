using System;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Web.Actions.Utility
{
	/// <summary>
	/// What opening an element's binary field takes: the element, its structure, the page and the paths of the file and its name.
	/// </summary>
	public interface IOpenDocumentParams
	{
		int? ElementID { get; }
		Guid StructureID { get; }
		Page Page { get; }
		string PathBin { get; }
		string PathNameFromDatabase { get; }
		string PathNameFromUser { get; }
	}
}
