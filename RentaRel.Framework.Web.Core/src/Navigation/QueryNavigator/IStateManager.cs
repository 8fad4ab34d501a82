/*
 * Loads and saves IPersistedState objects addressed by user ID, page Uri and key. Its clear
 * methods narrow from a whole user (ClearAll) to a user and page (Clear) to a single key
 * (ClearState).
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace RentaRel.Framework.Web.Core.Navigation.QueryNavigator
{
    public interface IStateManager
    {
        /// <summary>
        /// Takes the Type to load, since the result comes back only as IPersistedState.
        /// </summary>
        IPersistedState LoadState(Type a_oType, string a_strUserID, Uri a_strUrl, string a_strKey);


        void SaveState(IPersistedState a_Object, string a_strUserID, Uri a_strUrl, string a_strKey);

        void Clear(string a_strUserID, Uri a_strUrl);

        void ClearAll(string a_strUserID);

        void ClearState(string a_strUserID, Uri a_strUrl, string a_strKey);
    }
}
