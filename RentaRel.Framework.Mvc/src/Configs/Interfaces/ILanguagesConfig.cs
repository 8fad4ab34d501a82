/*
 * Contract for a configuration step that is handed a list of supported languages to register.
 */
using System.Collections.Generic;
using RentaRel.Framework.Mvc.Localization;

namespace RentaRel.Framework.Mvc.Configs.Interfaces
{
    public interface ILanguagesConfig
    {
        void RegisterLanguages(IList<SupportedLanguage> supportedLanguages);
    }
}
