/*
 * Creates the app info provider from a type name. The name is read from the MenuGroup/MenuSection
 * configuration section, with a built-in default name when none is configured, and the type is
 * then instantiated through reflection.
 */
using System;
using System.Configuration;

namespace RentaRel.Framework.Menu.Integration
{
    public static class AppInfoProviderFactory
    {
        const string DEFAULT_APP_INFO_PROVIDER = "RentaRel.Framework.Menu.Integration.VisionAppInfoProvider, RentaRel.Framework.Menu, Version=2.1.0.0, Culture=neutral, PublicKeyToken=600d223c54718124";
        const string MENU_SECTION = "MenuGroup/MenuSection";

        public static IAppInfoProvider MakeAppInfoProvider()
        {
            try
            {
                // Any failure here is rethrown as MenuLoadingException with the original exception
                // inside. This covers a missing section, a type name that Type.GetType cannot
                // resolve (it returns null, so CreateInstance throws) and a cast to a type that
                // does not implement the interface.
                return (IAppInfoProvider)Activator.CreateInstance(Type.GetType(LoadProviderType()));
            }
            catch (Exception e)
            {
                throw new MenuLoadingException("Nie udało się załadować Menu, brak informacji o implementacji IAppInfoProvider", e);
            }
        }

        private static string LoadProviderType()
        {
            var section = ((MenuSection)ConfigurationManager.GetSection(MENU_SECTION));
            // An omitted AppInfoProvider element still comes back as an element object, so
            // presence is tested through ElementInformation rather than against null.
            if (!section.AppInfoProvider.ElementInformation.IsPresent)
                return DEFAULT_APP_INFO_PROVIDER;

            return section.AppInfoProvider.Impl;
        }
    }
}
