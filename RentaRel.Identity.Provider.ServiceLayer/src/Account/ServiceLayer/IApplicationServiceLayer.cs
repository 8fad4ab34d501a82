/*
 * Contract for linking user accounts to applications: a membership check by user name, paged and
 * sortable listings of granted or not yet activated applications with an out total, the full
 * application list, and per-account activation and deactivation.
 */
using System.Collections.Generic;

namespace Account.ServiceLayer
{
public interface IApplicationServiceLayer
{
bool IsUserInApplication(string a_userName, int a_applicationID);

IEnumerable<ApplicationDT> GetApplicationsForUser(int a_userId, int[] a_filterByApps, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_total);

IEnumerable<ApplicationDT> GetAppsNotActivatedForAccount(int a_userId, int[] a_filterByApps, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_total);

IEnumerable<ApplicationDT> GetAllApplication();

void ActivateAccountInApplication(int a_userID, int a_applicationID);

void DeactivateAccountInApplication(int a_userID, int a_applicationID);
}
}
