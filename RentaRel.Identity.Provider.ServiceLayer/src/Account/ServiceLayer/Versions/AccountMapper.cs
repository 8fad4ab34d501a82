/*
 * Registers UserAccount and SystemAccount in the base mapper's table, so both account types map to
 * the single AccountVersion type.
 */
using History.ServiceLayer.Versions;
using Vip.DomainModel.Account;
using Vip.DomainModel.Account.Versions;

namespace Account.ServiceLayer.Versions
{
    public class AccountMapper : BaseModuleMapper
    {
        protected override void InitializeMappings()
        {
            m_mapper.Add(typeof(UserAccount), typeof(AccountVersion));
            m_mapper.Add(typeof(SystemAccount), typeof(AccountVersion));
        }
    }
}
