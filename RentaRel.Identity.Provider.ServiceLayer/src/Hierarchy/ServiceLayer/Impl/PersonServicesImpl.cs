using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Permissions;
using System.ServiceModel.Syndication;
using Hierarchy.DomainModel;
using Hierarchy.ServiceLayer.Utils;
using History.DomainModel;
using History.ServiceLayer.Versions;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Hierarchy.ServiceLayer.Impl
{
	/// <summary>
	/// Implementacja us³us gwi¹zana z obiektami Person
	/// </summary>
	public class PersonServicesImpl : BaseServiceLayer, IPersonServices, IVersionProvider
	{
		private readonly IPersonRepository m_personRep;
		private readonly IRelationRepository m_relationRep;

		public PersonServicesImpl(
			IPersonRepository a_personRep,
			IRelationRepository a_relation)
			: base()
		{
			m_personRep = a_personRep;
			m_relationRep = a_relation;
		}

		#region IPersonServices

		/// <summary>
		/// Zak³adanie nowego konta
		/// </summary>
		/// <param name="a_name">Login konta</param>
		/// <param name="a_surname">Nazwisko w³aœciciela konta</param>
		/// <param name="a_firstName">Imiê w³aœciciela konta</param>
		/// <param name="a_primaryId"></param>
		/// <returns>Obiekt domenowy reprezentuj¹cy konto u¿ytkownika</returns>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public Person CreateNewAccount(string a_name, string a_surname, string a_firstName, string a_primaryId)
		{
			TraceInformation();
			// The check runs before the transaction opens, so it is not atomic with the insert; -1
			// is passed as the excluded id so that any existing person with the same login or
			// primary ID rejects the new account, and the caller gets null rather than an
			// exception.
			if (!CheckUniqueFieldsWithoutDuplicates(-1, a_name, a_primaryId)) return null;

			using (var transaction = DataContext.Current().BeginTransaction())
			{
				var person = new Person();
				// UpdateUserInfo takes first name before surname, the reverse of this method's
				// parameter order, so the arguments are swapped here on purpose.
				person.UpdateUserInfo(a_name, a_firstName, a_surname, a_primaryId);

				// Commit comes after Insert so that a failure in Insert leaves the using block
				// without committing and the transaction is disposed uncommitted.
				DataContext.Current().Insert(person);
				transaction.Commit();
				return person;
			}
		}

		/// <summary>
		/// Zwraca DataTable wype³nionego obiektu PersonDT.
		/// </summary>
		/// <param name="a_person">Obiekt typu IEnumerable PersonDT</param>
		/// <returns>Tabela zawieraj¹ca dane obiektow typu PersonDT</returns>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public DataTable GetDataTablePerson(IEnumerable<PersonDT> a_person)
		{
			TraceInformation();
			return DataTableConverter.DataTableConverter.ConvertToDataTable(a_person);
		}

		/// <summary>
		/// Pobiera listê kont.
		/// </summary>
		/// <param name="a_totalCount">Iloœæ wszystkich obiektów.</param>
		/// <returns></returns>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public IEnumerable<Person> GetAllPersons(out int a_totalCount)
		{
			TraceInformation();
			return FindAll(out a_totalCount);
		}

		/// <summary>
		/// Pobiera osobê na podstawie jej identyfikatora.
		/// </summary>
		/// <param name="a_id">Identyfikator osoby.</param>
		/// <returns>Osoba.</returns>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public PersonDT GetPersonById(int a_id)
		{
			TraceInformation();
			// GetById returns null for an unknown id, and the method passes that on as null
			// instead of throwing.
			var person = DataContext.Current().GetById<Person>(a_id);
			return person == null ? null : new PersonDT(person);
		}

		/// <summary>
		/// Pobiera listê osób na podstawie zadanych parametrów.
		/// </summary>
		/// <param name="a_firstName">Imiê.</param>
		/// <param name="a_lastName">Nazwisko.</param>
		/// <param name="a_primaryId">Primary ID.</param>
		/// <param name="a_notHierarchyId">Parametr do wykluczenia osób przypisanych dla danej hierarchii.</param>
		/// <param name="a_notWorkPlaceHierarchyId">Parametr do wykluczenia osób przypisanych do miejsca pracy.</param>
		/// <param name="a_start">Pocz¹tek zakresu.</param>
		/// <param name="a_records">Iloœæ rekordów w zakresie.</param>
		/// <param name="a_totalCount">Iloœæ wszystkich kont.</param>
		/// <param name="a_strSortBy"></param>
		/// <param name="a_bAscending"></param>
		/// <returns>Kolekcja osób na podstawie zadanych parametrów.</returns>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public IEnumerable<PersonDT> GetPersonByParameters(string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			TraceInformation();
			// Passing null for the id and for both workplace filters means this search is limited
			// only by name, primary ID and the exclusion parameters.
			return GetPerson(null, a_firstName, a_lastName, a_primaryId, a_start, a_records, out a_totalCount, a_notHierarchyId, a_notWorkPlaceHierarchyId, null, null, a_strSortBy, a_bAscending);
		}

		/// <summary>
		/// Pobiera listê osób na podstawie zadanych parametrów.
		/// </summary>
		/// <param name="a_login">Login osoby</param>
		/// <param name="a_firstName">Imiê.</param>
		/// <param name="a_lastName">Nazwisko.</param>
		/// <param name="a_primaryId">Primary ID.</param>
		/// <param name="a_notHierarchyId">Parametr do wykluczenia osób przypisanych dla danej hierarchii.</param>
		/// <param name="a_notWorkPlaceHierarchyId">Parametr do wykluczenia osób przypisanych do miejsca pracy.</param>
		/// <param name="a_start">Pocz¹tek zakresu.</param>
		/// <param name="a_records">Iloœæ rekordów w zakresie.</param>
		/// <param name="a_totalCount">Iloœæ wszystkich kont.</param>
		/// <param name="a_strSortBy"></param>
		/// <param name="a_bAscending"></param>
		/// <returns>Kolekcja osób na podstawie zadanych parametrów.</returns>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public IEnumerable<PersonDT> GetPersonByParametersWithLogin(string a_login, string a_firstName, string a_lastName, string a_primaryId, int? a_notHierarchyId, int? a_notWorkPlaceHierarchyId, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			TraceInformation();
			return GetPersonWithLogin(null, a_login, a_firstName, a_lastName, a_primaryId, a_start, a_records, out a_totalCount, a_notHierarchyId, a_notWorkPlaceHierarchyId, null, null, a_strSortBy, a_bAscending);
		}

		/// <summary>
		/// Ustawia miejsce pracy.
		/// </summary>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public void SetWorkPlace(int a_personID, int a_hierarchyID, int a_slaveUnitID)
		{
			TraceInformation();

			using (var trans = DataContext.Current().BeginTransaction())
			{
				var person = DataContext.Current().GetById<Person>(a_personID);
				// The relation is looked up by hierarchy and slave unit with no master given, so
				// the first match for that pair becomes the workplace.
				var hierarchyUnitRelation = m_relationRep.FindByParameters<UnitRelation>(a_hierarchyID, a_slaveUnitID, null);
				// Both the person and the relation must exist; otherwise the Error event is raised
				// and the transaction is disposed without a commit, so nothing is saved.
				if (person != null && hierarchyUnitRelation != null)
				{
					person.AddWorkPlace(hierarchyUnitRelation);

					// The success event is raised before Commit, so listeners see success even if
					// the commit itself later fails.
					DomainEvents.ActionSuccess.Raise();
					trans.Commit();
				}
				else
				{
					DomainEvents.Error.Raise();
				}
			}
		}

		/// <summary>
		/// Pobiera jednostkê bêd¹c¹ miejscem pracy osoby.
		/// </summary>
		/// <param name="a_accountLogin">Login personalia osoby.</param>
		/// <param name="a_hierarchy">Identyfikator hierarchii.</param>
		/// <returns>Jednostka miejsca pracy lub null.</returns>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public UnitDT GetWorkplace(string a_accountLogin, int a_hierarchy)
		{
			return GetWorkplace_INT(a_accountLogin,  a_hierarchy);
		}

		/// <summary>
		/// Usuwa przpisanie miejsca pracy
		/// </summary>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public void RemoveWorkPlace(int a_personID, int a_hierarchyID, int a_slaveUnitID)
		{
			TraceInformation();

			using (var trans = DataContext.Current().BeginTransaction())
			{
				var person = DataContext.Current().GetById<Person>(a_personID);
				// GetById can return null for an unknown id; then the Error event is raised and
				// the transaction is disposed without a commit.
				if (person == null)
				{
					DomainEvents.Error.Raise();
					return;
				}
				var workplaces = person.GetWorkplaces(a_hierarchyID, a_slaveUnitID).GetEnumerator();

				// Only the first matching workplace is removed; if the person has several for the
				// same hierarchy and unit, the others stay.
				if (workplaces.MoveNext())
				{
					person.RemoveWorkPlace(workplaces.Current);
					DomainEvents.ActionSuccess.Raise();
					trans.Commit();
				}
				else
				{
					DomainEvents.Error.Raise();
				}

			}
		}

		/// <summary>
		/// Pobiera osoby dla miejsca pracy.
		/// </summary>
		/// <param name="a_inHierarchyID"> </param>
		/// <param name="a_inSlaveUnitID"></param>
		/// <param name="a_start">Pocz¹tek zakresu.</param>
		/// <param name="a_records">Iloœæ rekordów w zakresie.</param>
		/// <param name="a_totalCount">Iloœæ wszystkich kont.</param>
		/// <param name="a_strSortBy"></param>
		/// <param name="a_bAscending"></param>
		/// <returns>Kolekcja kont u¿ytkowników na podstawie zadanych parametrów.</returns>
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_LCL_EDT")]
		[PrincipalPermission(SecurityAction.Demand, Role = "VIP_HUNT_EDT")]
		public IEnumerable<PersonDT> GetPersonForWorkPlace(int a_inHierarchyID, int a_inSlaveUnitID, int a_start, int a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			TraceInformation();
			// Only the workplace hierarchy and unit are set, so the result is the people assigned
			// to exactly that unit, paged and sorted by the caller.
			return GetPerson(null, null, null, null, a_start, a_records, out a_totalCount, null, null, a_inHierarchyID, a_inSlaveUnitID, a_strSortBy, a_bAscending);
		}

		public IEnumerable<PersonDT> GetPersonForWorkPlace_WCF(int a_hierarchyID, int a_selectedSlaveUnitID)
		{
			TraceInformation();
			// Unlike GetPersonForWorkPlace this has no role demand and no paging, and it covers
			// the subunits below the given unit as well.
			return GetPersonFromSubunits(a_hierarchyID, a_selectedSlaveUnitID);
		}

		/// <summary>
		/// Pobiera jednostkê bêd¹c¹ miejscem pracy osoby.
		/// </summary>
		/// <param name="a_accountLogin">Login personalia osoby.</param>
		/// <param name="a_hierarchy">Identyfikator hierarchii.</param>
		/// <returns>Jednostka miejsca pracy lub null.</returns>
		public UnitDT GetWorkplace_WCF(string a_accountLogin, int a_hierarchy)
		{
			return GetWorkplace_INT(a_accountLogin, a_hierarchy);
		}
		#endregion

		#region private methods
		/// <summary>
		/// Shared by GetWorkplace, which demands editor roles, and GetWorkplace_WCF, which does
		/// not.
		/// </summary>
		private UnitDT GetWorkplace_INT(string a_accountLogin,  int a_hierarchy)
		{
			TraceInformation();

			var person = m_personRep.GetPerson(a_accountLogin);

			if (person != null)
			{
				var selectedUnitRelation =
					person.GetWorkplaces(a_hierarchy)
						.GetEnumerator();

				// The result of MoveNext is ignored; when the person has no workplace in the
				// hierarchy, Current is read before any element, and the null check below relies
				// on that giving null.
				selectedUnitRelation.MoveNext();

				UnitRelation unit = selectedUnitRelation.Current;

				// Only the first workplace found in the hierarchy is returned, as the unit on the
				// slave side of the relation.
				if (unit != null)
					return new UnitDT(unit.Slave);
			}

			return null;
		}

		/// <summary>
		/// Returns null when no person has this login, otherwise a PersonDT copy of the stored
		/// person.
		/// </summary>
		public PersonDT GetPerson(string a_accountLogin)
		{
			PersonDT person = null;

			var personInDB = m_personRep.GetPerson(a_accountLogin);

			if (personInDB != null)
			{
				person = new PersonDT(personInDB);
			}

			return person;
		}

		#region IVersionProvider Members

		public override IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
		{
			// Person changes are not published as feed items by this service, so both feed members
			// always throw.
			throw new NotSupportedException("Zwracanie informacji o zmodyfikowanych kontach odbywa się przy użyciu się modułu kont.");
		}

		public IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation)
		{
			throw new NotSupportedException("Zwracanie informacji o zmodyfikowanych kontach odbywa się przy użyciu się modułu kont.");
		}
		#endregion

		private List<Person> FindAll(out int a_totalCount)
		{
			return m_personRep.FindByParameters(out a_totalCount).ToList();
		}

		/// <summary>
		/// Zwraca listê obiektów spe³niaj¹cych zadane kryterium.
		/// </summary>
		/// <param name="a_id">Identyfikator osoby.</param>
		/// <param name="a_firstName">Imiê osoby.</param>
		/// <param name="a_lastName">Nazwisko osoby.</param>
		/// <param name="a_primaryId">Primary ID osoby.</param>
		/// <param name="a_start">Pocz¹tek zakresu.</param>
		/// <param name="a_records">Iloœæ rekordów w danym zakresie.</param>
		/// <param name="a_totalCount">Iloœæ wszystkich kont.</param>
		/// <param name="a_notHierarchyId">Parametr do wykluczenia osób przypisanych dla danej hierarchii.</param>
		/// <param name="a_notWorkPlaceHierarchyId">Parametr do wykluczenia osób przypisanych do miejsca pracy.</param>
		/// <param name="a_inHierarchyWorkPlaceID">Identyfikator danej struktury, w której wyszukiwnae s¹ ewentualne osoby.</param>
		/// <param name="a_inSlaveUnitWorkPlaceID">Identyfikator jednostki i struktury z, której wyszukiwane s¹ osoby.</param>
		/// <param name="a_strSortBy"></param>
		/// <param name="a_bAscending"></param>
		/// <returns></returns>
		private List<PersonDT> GetPerson(object a_id, string a_firstName, string a_lastName, string a_primaryId, int? a_start, int? a_records, out int a_totalCount, int? a_notHierarchyId,
			int? a_notWorkPlaceHierarchyId, int? a_inHierarchyWorkPlaceID, int? a_inSlaveUnitWorkPlaceID, string a_strSortBy, bool? a_bAscending)
		{
			return (from x in m_personRep.FindByParameters(a_id, a_firstName, a_lastName, a_primaryId, a_notHierarchyId, a_notWorkPlaceHierarchyId, 
													a_inHierarchyWorkPlaceID, a_inSlaveUnitWorkPlaceID, a_start, a_records, a_strSortBy, 
													a_bAscending, out a_totalCount)        
					select new PersonDT(x)).ToList();
		}

		/// <summary>
		/// Zwraca listê obiektów spe³niaj¹cych zadane kryterium.
		/// </summary>
		/// <param name="a_id">Identyfikator osoby.</param>
		/// <param name="a_login">Login osoby kt</param>
		/// <param name="a_firstName">Imiê osoby.</param>
		/// <param name="a_lastName">Nazwisko osoby.</param>
		/// <param name="a_primaryId">Primary ID osoby.</param>
		/// <param name="a_start">Pocz¹tek zakresu.</param>
		/// <param name="a_records">Iloœæ rekordów w danym zakresie.</param>
		/// <param name="a_totalCount">Iloœæ wszystkich kont.</param>
		/// <param name="a_notHierarchyId">Parametr do wykluczenia osób przypisanych dla danej hierarchii.</param>
		/// <param name="a_notWorkPlaceHierarchyId">Parametr do wykluczenia osób przypisanych do miejsca pracy.</param>
		/// <param name="a_inHierarchyWorkPlaceID">Identyfikator danej struktury, w której wyszukiwnae s¹ ewentualne osoby.</param>
		/// <param name="a_inSlaveUnitWorkPlaceID">Identyfikator jednostki i struktury z, której wyszukiwane s¹ osoby.</param>
		/// <param name="a_strSortBy"></param>
		/// <param name="a_bAscending"></param>
		/// <returns></returns>
		private List<PersonDT> GetPersonWithLogin(object a_id, string a_login, string a_firstName, string a_lastName, string a_primaryId, 
			int? a_start, int? a_records, out int a_totalCount, int? a_notHierarchyId,
			int? a_notWorkPlaceHierarchyId, int? a_inHierarchyWorkPlaceID, int? a_inSlaveUnitWorkPlaceID, string a_strSortBy, bool? a_bAscending)
		{
			return (from x in m_personRep.FindByParametersWithLogin(a_id, a_login, a_firstName, a_lastName, a_primaryId, a_notHierarchyId, a_notWorkPlaceHierarchyId,
													a_inHierarchyWorkPlaceID, a_inSlaveUnitWorkPlaceID, a_start, a_records, a_strSortBy,
													a_bAscending, out a_totalCount)
					select new PersonDT(x)).ToList();
		}

		/// <summary>
		/// Pobiera osoby znajduj¹ce siê we wszystkich poni¿ej zadanym poziomie (pod³¹cznie z tym miejscem)
		/// </summary>
		/// <param name="a_inHierarchyWorkPlaceID"></param>
		/// <param name="a_inSlaveUnitWorkPlaceID"></param>
		/// <returns>Lista odnalezionych osób lub null</returns>
		private List<PersonDT> GetPersonFromSubunits(int a_inHierarchyWorkPlaceID, int a_inSlaveUnitWorkPlaceID)
		{
			var searchByParentRelation = m_relationRep.FindByParameters<UnitRelation>(a_inHierarchyWorkPlaceID, a_inSlaveUnitWorkPlaceID, null);

			if (searchByParentRelation != null)
			{
				
				// An empty Path is replaced by the slave unit id alone, so a top-level unit still
				// gives a non-empty prefix for the subunit search; for example a unit with id 12
				// and no path searches with "12".
				string ancestorsPath = string.IsNullOrEmpty(searchByParentRelation.Path) ? searchByParentRelation.Slave.Id.ToString() : searchByParentRelation.Path;

				return (from person in m_personRep.FindInSubunits(a_inHierarchyWorkPlaceID, ancestorsPath)
						select new PersonDT(person)).ToList();
			}

			// Null, not an empty list, means the hierarchy and unit pair has no relation.
			return null;
		}

        /// <summary>
        /// Sprawdza czy wartoœci przekazane jako a_name, a_primaryId nie istniej¹ u w innj osobie (wyj¹tek stanowi osoba o id = a_userId).
        /// </summary>
        /// <param name="a_userId"></param>
        /// <param name="a_name">nazwa konta (tak naprawdê to nie samo konto po nim istnieje ma 1:1 </param>
        /// <param name="a_primaryId"></param>
        /// <returns></returns>
        private bool CheckUniqueFieldsWithoutDuplicates(int a_userId, string a_name, string a_primaryId)
        {
            var personByName = m_personRep.GetByName(a_name);

            // A match with the same id as a_userId is the person being edited and does not count
            // as a duplicate; CreateNewAccount passes -1 so that any match counts.
            if (personByName != null && personByName.Id != a_userId)
            {
                return false;
            }

            var personByPrimaryId = m_personRep.GetAccountByPrimaryId(a_primaryId);

            if (personByPrimaryId != null && personByPrimaryId.Id != a_userId)
            {
                return false;
            }

            return true;

        }

        #endregion
	}
}
