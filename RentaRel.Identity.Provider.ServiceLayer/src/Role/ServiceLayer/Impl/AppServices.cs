using System.Collections.Generic;
using System.Data;
using Role.ServiceLayer.Interfaces;
using System.Linq;
using Vip.DomainModel.IRepositores;


namespace Role.ServiceLayer.Impl
{
    /// <summary>
    /// Serwis odpowiedzialny za obsługę aplikacji
    /// </summary>
    public class AppServices : IAppServices
    {
        /// <summary>
        /// Repository given by the container.
        /// </summary>
        private readonly IApplicationRepository m_appRepository;
        /// <summary>
        /// Konstruktor przyjmujący interfejsy repozytorium aplikacji
        /// </summary>
        /// <param name="a_appRepository">repozytorium aplikacji</param>
        public AppServices(IApplicationRepository a_appRepository)
        {
            this.m_appRepository = a_appRepository;
        }
    
        /// <summary>
        /// Counts applications by name through the repository.
        /// </summary>
        public int Count(string a_name)
        {
            return this.m_appRepository.Count(a_name);
        }

        /// <summary>
        /// Zwraca liste istniejących aplikacji
        /// </summary>
        /// <param name="a_name">nazwa aplikacji</param>
        /// <param name="a_user">ID użytkownika</param>
        /// <param name="a_filterByApps">lista aplikacji do filtrowania</param>
        /// <param name="a_start">rekord od którego pobieramy dane</param>
        /// <param name="a_records">liczba rekordów do zwrócenia</param>
        /// /// <param name="a_order">nazwa kolumny ktora porzadkuje kolekcje wynikową</param>
        /// <param name="a_orderBy">kolejnosc ascending/descending</param>
        /// <param name="a_totalCount">liczba rekordów</param>
        /// <returns></returns>
        public IEnumerable<ApplicationDT> Find(string a_name, int? a_user, int[] a_filterByApps, int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_totalCount)
        {
            // The list is built immediately; Id is not serialized by ApplicationDT, so clients get
            // only Name and Published.
            return this.m_appRepository.Find(a_name, a_user, a_filterByApps, a_start, a_records, a_order, a_orderBy, out a_totalCount).Select(x => new ApplicationDT(x)).ToList();
        }

        /// <summary>
        /// Zwraca liste aplikacji jako datatable
        /// </summary>
        /// <param name="a_applications">kolekcja aplikacji</param>
        /// <returns></returns>
        public DataTable ConvertListToDataTable(IEnumerable<ApplicationDT> a_applications)
        {
            // Columns are Id, Name and Published, with no expanded properties.
            return DataTableConverter.DataTableConverter.ConvertToDataTable(a_applications);
        }
    }
}
