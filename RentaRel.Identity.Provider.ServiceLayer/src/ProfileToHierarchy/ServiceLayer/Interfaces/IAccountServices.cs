using System.Collections.Generic;
using System.Data;
using ProfileToHierarchy.ServiceLayer.DataTransfer;

namespace ProfileToHierarchy.ServiceLayer.Interfaces
{
         /// <summary>
         /// Služba pro práci s účty.
         /// </summary>
         public interface IAccountServices
         {
             /// <summary>
             /// Vrací účet podle zadaného id
             /// </summary>
             /// <param name="a_id">id účtu, ktorý chceme dostať</param>
            AccountDT GetAccountById(int a_id);
            
            /// <summary>
            /// Vrací účty podle zadaných parametrů.
            /// </summary>
            /// <param name="a_firstName">Jméno účtu</param>
            /// <param name="a_lastName">Příjmení účtu</param>
            /// <param name="a_primaryId">PrimaryId účtu</param>
            /// <param name="a_secondaryId">SecondaryId účtu</param>
            /// <param name="a_filterByApps">Pole, podle kterého se budou filtrovat účty.</param>
            /// <param name="a_accountId">Pouze jeden účet</param>
            /// <param name="a_start">Od kterého záznamu se mají brát účty.</param>
            /// <param name="a_records">Kolik účtů se má načíst.</param>
            /// <param name="a_strOrderBy">Podle čeho se účty mají třídit.</param>
            /// <param name="a_bAscending">Jestli se má třídit vzestupně nebo sestupně.</param>
            /// <param name="a_totalCount">Celkový počet nalezených účtů.</param>
            IEnumerable<AccountDT> GetAccountByParameters(string a_firstName, string a_lastName, string a_primaryId, string a_secondaryId, int[] a_filterByApps, int? a_accountId, int? a_start, int? a_records, string a_strOrderBy, bool? a_bAscending, out int a_totalCount);

            /// <summary>
            /// Vrací DataTable z kolekci účtů.
            /// </summary>
            /// <param name="a_accountCollection">Kolekce účtů</param>
            DataTable GetDataTableAccount(IEnumerable<AccountDT> a_accountCollection);
         }
}
