/*
 * Callback taking a flag, current ID and path, returning child items through an out parameter.
 */
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
	public delegate void TreeViewRefreshHandler(bool a_bSource, string a_strCurentID,
		Collection<string> a_lstPath, out Collection<ITreeViewItem> a_lstChildren);
}
