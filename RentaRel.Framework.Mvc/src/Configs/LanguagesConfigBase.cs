/*
 * Seeds the supported-language list with Polish as the default plus English. Discovered
 * RegisterLanguages methods may then change the list, and the result is published to
 * LocalizationHelper.SupportedLanguages.
 */
using System.Collections.Generic;
using RentaRel.Framework.Mvc.Configs.Interfaces;
using RentaRel.Framework.Mvc.Localization;

namespace RentaRel.Framework.Mvc.Configs
{
    public class LanguagesConfigBase<TConfig> : Registration<TConfig>
        where TConfig : Registration<TConfig> {
        protected override void Register() {
            var list = new List<SupportedLanguage>();
            RegisterLanguages(list);
            // The list goes as one argument; if discovery returns early, the two built-in
            // languages are still published below.
            Register<ILanguagesConfig>("RegisterLanguages", list);
            LocalizationHelper.SupportedLanguages = list;
        }

        private void RegisterLanguages(IList<SupportedLanguage> supportedLanguages) {
            supportedLanguages.Add(new SupportedLanguage {
                Name = "Polski",
                Culture = "pl-PL",
                IsDefault = true,
                FlagCode = "pl"
            });
            supportedLanguages.Add(new SupportedLanguage {
                Name = "English",
                Culture = "en-US",
                FlagCode = "us"
            });
        }
    }
}
