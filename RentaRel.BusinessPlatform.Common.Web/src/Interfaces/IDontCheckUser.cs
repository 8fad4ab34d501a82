namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    /// <summary>
    /// A page shown without a signed-in user (and so without the rights check).
    /// </summary>
    public interface IDontCheckUser
    {
    }

    /// <summary>
    /// A page shown to a signed-in user without checking the page's right.
    /// </summary>
    public interface IDontCheckRights
    {
    }
}
