/*
 * Holds app-relative virtual paths used for bundles, where the leading ~ marks the application
 * root; here, the folder of user dynamic images.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Bundles
{
    public static class PredefinedVbpBundlePaths
    {
        public static class Image
        {
            public const string UserDynamicImage = "~/Images/UserDynamicImages";
        }
    }
}
