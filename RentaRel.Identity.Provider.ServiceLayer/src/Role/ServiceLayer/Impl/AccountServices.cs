using System.Collections.Generic;
using System.Linq;
using Role.ServiceLayer.Interfaces;
using Vip.DomainModel.IRepositores;

namespace Role.ServiceLayer.Impl
{
    /// <summary>
    /// Implementacja interfejsu usługi wyszukiwania kont
    /// </summary>
    public class AccountServices : IAccountServices
    {

        /// <summary>
        /// Repository given by the container.
        /// </summary>
        private readonly IAccountRepository m_accountRepository;

        /// <summary>
        /// Konstruktor przyjmujący interfejsy repozytorium obiektów domenowych
        /// </summary>
        /// <param name="a_accountRepository">repozytorium kont</param>
        public AccountServices(IAccountRepository a_accountRepository)
        {
            this.m_accountRepository = a_accountRepository;
        }

        /// <summary>
        /// wyszukuje kont pod zadanymi filtrami
        /// </summary>
        /// <param name="a_appId">ID aplikacji</param>
        /// <param name="a_name">nazwa konta</param>
        /// <param name="a_surname">nazwisko</param>
        /// <param name="a_firstName">imie</param>
        /// <param name="a_roleId">ID roli</param>
        public IEnumerable<AccountDT> Find(int? a_appId, string a_name, string a_surname, string a_firstName, int? a_roleId, int[] a_filterByApps, int? a_accountId, int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_totalCount)
        {
            // ToList runs the query once and builds all AccountDT objects before returning;
            // a_totalCount comes from the repository.
            return this.m_accountRepository.Find(a_appId, a_name, a_surname, a_firstName, a_roleId, a_filterByApps, a_accountId, a_start, a_records, a_order, a_orderBy, out a_totalCount).Select(o => new AccountDT(o)).ToList();
        }
    }
}
