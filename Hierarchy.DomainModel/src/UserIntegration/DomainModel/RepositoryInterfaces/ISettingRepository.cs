using System.Collections.Generic;

namespace UserIntegration.DomainModel.RepositoryInterfaces
{
    /// <summary>
    /// Defines what the ISettingRepository need to be able to do with regards to Setting
    /// object.
    /// </summary>
    public interface ISettingRepository
    {
        /// <summary>
        /// Settings are addressed by name.
        /// </summary>
        Setting GetByName(string a_settingName);
        IEnumerable<Setting> FindAllSettings();
    }
}
