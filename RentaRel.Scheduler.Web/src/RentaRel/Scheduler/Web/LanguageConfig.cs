/*
 * Takes all language configuration from the generic base, specialised to this type.
 */
using RentaRel.Framework.Mvc.Configs;

namespace RentaRel.Scheduler.Web
{
    public class LanguageConfig : LanguagesConfigBase<LanguageConfig>
    {
    }
}
