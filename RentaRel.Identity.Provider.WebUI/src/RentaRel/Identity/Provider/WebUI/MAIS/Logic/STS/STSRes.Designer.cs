// Resource class for STSRes.resx (embedded as RentaRel.Identity.Provider.WebUI.MAIS.Logic.STS.STSRes.resources).
namespace RentaRel.Identity.Provider.WebUI.MAIS.Logic.STS
{
    internal class STSRes
    {
        private static global::System.Resources.ResourceManager s_resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            s_resourceMan ??= new global::System.Resources.ResourceManager("RentaRel.Identity.Provider.WebUI.MAIS.Logic.STS.STSRes", typeof(STSRes).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string NotImplementedInterfaceByProvider => ResourceManager.GetString("NotImplementedInterfaceByProvider", Culture);
    }
}
