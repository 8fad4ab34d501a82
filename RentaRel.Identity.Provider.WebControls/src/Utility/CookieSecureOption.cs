/*
 * Choices for when a cookie is marked secure; SameAsRequest is the default value.
 */
namespace RentaRel.Identity.Provider.WebControls.Utility
{
    public enum CookieSecureOption
    {
        SameAsRequest,
        Never,
        Always
    }
}
