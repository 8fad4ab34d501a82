using Vip.DomainModel.Account;

namespace Vip.DomainModel.IRepositores
{
    /// <summary>
    /// Defines what the ILoggingRepository need to be able to do with regards to Logging
    /// object.
    /// </summary>
    public interface ILoggingRepository
    {
        /// <summary>
        /// Looks up the last login record by login name.
        /// </summary>
        LastLogging GetLastLoggingByLoginName(string a_loginName);
    }
}
