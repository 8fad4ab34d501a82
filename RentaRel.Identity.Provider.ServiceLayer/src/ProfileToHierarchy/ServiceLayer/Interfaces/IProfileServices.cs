using System;
using System.Collections.Generic;
using System.Data;
using ProfileToHierarchy.ServiceLayer.DataTransfer;

namespace ProfileToHierarchy.ServiceLayer.Interfaces
{
    /// <summary>
    /// Služba pro práci s profily.
    /// </summary>
    public interface IProfileServices
    {
        /// <summary>
        /// Vrací profil podle zadaného id.
        /// </summary>
        /// <param name="a_id">id profilu, ktorý chceme dostať</param>
        ProfileDT GetProfileById(int a_id);
        /// <summary>
        /// The _WCF variants expose the same operations to remote callers.
        /// </summary>
        ProfileDT GetProfileById_WCF(int a_id);
        /// <summary>
        /// Rebinds profiles from the old unit id to the new one, as when units are merged.
        /// </summary>
        bool UpdateUnits_WCF(int a_oldValue, int a_newValue);
        /// <summary>
        /// Returns the account's primary profile in the given application.
        /// </summary>
        ProfileDT GetPrimaryAccountProfile(string a_accountLogin, int a_app);

        ProfileDT GetPrimaryAccountProfile_WCF(string a_accountLogin, int a_app);

        /// <summary>
        /// Vrací nelezené profily podle zadaných parametrů.
        /// </summary>
        /// <param name="a_name">Jméno profilu.</param>
        /// <param name="a_account">Účet, kterému je profil přiřazený.</param>
        /// <param name="applicationName">Jmeno aplikace.</param>
        /// <param name="a_activeFrom">Datum jakého profil začíná platit.</param>
        /// <param name="a_activeTo">Datum jakého profil skončil platit.</param>
        /// <param name="a_filterByApps">Pole, podle kterého se profily filtrují.</param>
        /// <param name="a_constraintAccountId">Omezení profilů, aby jen vybraného účtu.</param>
        /// <param name="a_start">Odkterého profile se načítají.</param>
        /// <param name="a_records">Kolik profilů se načítá.</param>
        /// <param name="a_strOrderBy">Podle čeho se má třídit.</param>
        /// <param name="a_bAscending">Jestli se má třídit vzestupně nebo sestupně.</param>
        /// <param name="a_totalCount">Celkovej počet profilů.</param>
        IEnumerable<ProfileDT> GetProfileByParameters(string a_name, int a_account, string applicationName, DateTime? a_activeFrom, DateTime? a_activeTo, int[] a_filterByApps, int? a_constraintAccountId, int? a_start, int? a_records, string a_strOrderBy, bool? a_bAscending, out int a_totalCount);

        DataTable GetDataTableProfiles(IEnumerable<ProfileDT> a_profileCollection);

        /// <summary>
        /// Binds the profile to a unit. UnbindProfile2Unit only needs the profile, so a profile is
        /// bound to at most one unit.
        /// </summary>
        bool SaveProfile2Unit(int a_profile, int a_unit);

        bool UnbindProfile2Unit(int a_profile);

        /// <summary>
        /// Checks the profile's validity range, in which either end may be null.
        /// </summary>
        bool ValidateDates(DateTime? a_dateFrom, DateTime? a_dateTo);

        /// <summary>
        /// Lists accounts whose profiles in the application are bound to the unit.
        /// </summary>
        IEnumerable<AccountDT> GetAccountsForUnitInApplication_WCF(int a_unitId, int a_applicationId);
    }
}
