/*
 * Contract for managing applications: lookup by id or name, filtered paged search, activation,
 * publishing, create, update, removal that reports a bool, DataTable export, and name validation.
 */
using System.Collections.Generic;
using System.Data;

namespace Application.ServiceLayer
{
public interface IApplicationServices
{
ApplicationDT GetById(int a_id);

ApplicationDT GetByName(string a_name);

/// <summary>
/// Start and records are required ints here, while the sort column and direction stay optional.
/// </summary>
IEnumerable<ApplicationDT> Find(
string a_name,
bool? a_active,
bool? a_publish,
int a_start,
int a_records,
string a_strOrderBy,
bool? a_bAscending,
out int a_totalCount);

void ActivateApplication(int a_id);

void DeactivateApplication(int a_id);

void PublishApplication(int a_id);

ApplicationDT CreateNewApplication(string a_name, string a_description);

ApplicationDT UpdateApplication(int a_id, string a_name, string a_description);

bool RemoveApplication(int a_id);

DataTable GetDataTableApplication(IEnumerable<ApplicationDT> a_applicationsCollection);

bool IsValidName(int? a_id, string a_name);

ApplicationDT GetByName_WCF(string a_name);

/// <summary>
/// The _WCF search drops the sort arguments but keeps paging and the out total.
/// </summary>
IEnumerable<ApplicationDT> Find_WCF(
string a_name,
bool? a_active,
bool? a_publish,
int a_start,
int a_records,
out int a_totalCount);
}
}
