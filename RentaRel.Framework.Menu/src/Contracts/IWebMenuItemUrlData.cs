/*
 * Contract for turning menu item URL data into a URL string and back.
 */
namespace RentaRel.Framework.Menu.Contracts
{
    public interface IWebMenuItemUrlData
    {
        string GetUrl();
        IWebMenuItemUrlData GetDataFromUrl(string a_strUrl);
    }
}
