/*
 * WCF service with read operations over organizational units, persons and hierarchies. Each
 * operation opens a scoped data context with SimpleDataContextManager.CreateScoped for its whole
 * body, resolves a service interface through ObjectBuilder and wraps the result in the matching
 * response type. Failures leave the scope as plain exceptions, and the class's
 * ErrorServiceBehavior attribute names HierarchyServicesFault as the fault type. The class has no
 * fields, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using Hierarchy.Services.CreateUnit;
using Hierarchy.Services.GetAccountsForWorkplace;
using Hierarchy.Services.GetHierarchiesForUnit;
using Hierarchy.Services.GetHierarchy;
using Hierarchy.Services.GetSubunitsForUnit;
using Hierarchy.Services.GetUnit;
using Hierarchy.Services.GetWorkplaceForAccount;
using Hierarchy.Services.UpdateUnit;
using ServiceExceptionHandler.Common;
using Hierarchy.ServiceLayer;
using Hierarchy.DomainModel;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ServiceModel;

namespace Hierarchy.Services
{
	[HasDataContext]
	[ErrorServiceBehavior(FaultType = typeof(FaultContracts.HierarchyServicesFault))]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
	public class HierarchyServices : IHierarchyServicesContract
	{
		/// <summary>
		/// Pobiera obiekt jednostki.
		/// </summary>
		/// <returns><see cref="GetUnitResponse"/>zawierający dane pobranej jednostki.</returns>
		public GetUnitResponse GetUnit( GetUnitRequest a_request )
		{
			using( SimpleDataContextManager.CreateScoped() )
			{
				UnitDT unit = null;

				// Lookup keys are tried in a fixed order: a positive Id, then a non-empty
				// PrimaryId, then a non-empty UniqueId, and only the first key present is used.
				// For example, Id = 0 with PrimaryId = "A1" skips this branch because 0 is not
				// greater than 0, and the search goes by PrimaryId. Id = 5 with PrimaryId set
				// ignores PrimaryId.
				if( a_request.Id.HasValue && a_request.Id > 0 )
				{
					unit = ObjectBuilder.GetInstance<IUnitServices>().GetUnitById_WCF( a_request.Id.Value );
				}
				else
				{
					if( a_request.PrimaryId != null && !string.IsNullOrEmpty( a_request.PrimaryId ) )
					{
						int count;
						var unitServices = ObjectBuilder.GetInstance<IUnitServices>();

						// PrimaryId goes in the second argument of the parameter search, and every
						// other filter is empty or null. If several units match, only the first
						// one is returned.
						var units = unitServices.GetUnitsByParameters_WCF( String.Empty, a_request.PrimaryId, 
																			string.Empty, null, 
																			String.Empty, String.Empty,
																			null, null, null, null, null, 
																		null, 
																		null, out count );
						unit = units.FirstOrDefault();
					}
					else if( a_request.UniqueId != null && a_request.UniqueId != Guid.Empty )
					{
						int count;
						var unitServices = ObjectBuilder.GetInstance<IUnitServices>();

						// This is the same parameter search with only the fourth argument, the
						// GUID, filled in. Again only the first match is kept.
						var units = unitServices.GetUnitsByParameters_WCF( String.Empty, string.Empty,
																			String.Empty, a_request.UniqueId,
																			String.Empty,String.Empty,
																			null, null, null, null, null,
																			null,
																			null, out count );
						unit = units.FirstOrDefault();
					}
				}

				// The code reaches this point with no unit both when the request held no usable
				// key and when a lookup found nothing. The message embeds a_request.Id, and a null
				// Id prints as empty text.
				if( unit == null )
				{
					throw new Exception( "Brak jednostki o zadanym Id o wartości: '" + a_request.Id + "'" );
				}

				return new GetUnitResponse( unit );
			}
		}

		/// <summary>
		/// Pobiera obiekt stanowiska jednostki dla użytkownika.
		/// </summary>
		public GetWorkplaceForAccountResponse GetWorkplaceForAccount( GetWorkplaceForAccountRequest a_request )
		{
			using( SimpleDataContextManager.CreateScoped() )
			{
				// AccountName and HierarchyId go straight to GetWorkplace_WCF. Its result,
				// including null, is wrapped without a check.
				UnitDT unit = ObjectBuilder.GetInstance<IPersonServices>().GetWorkplace_WCF( a_request.AccountName, a_request.HierarchyId );

				return new GetWorkplaceForAccountResponse( unit );
			}
		}

		/// <summary>
		/// Zwraca listę hierarchii dla podanej jednostki organizacyjnej.
		/// </summary>
		/// <param name="a_request">Obiekt zawierający Id jednostki organizacyjnej.</param>
		/// <returns>Zwraca obiekt <see cref="GetHierarchiesForUnitResponse"/></returns>
		public GetHierarchiesForUnitResponse GetUnitHierarchiesForUnit( GetHierarchiesForUnitRequest a_request )
		{
			// UnitId is passed as given, without the positive-value check that GetUnit applies to
			// its Id.
			using( SimpleDataContextManager.CreateScoped() )
			{
				//pobiera hierarchie dla jednostki organizacyjnej
				IEnumerable<HierarchyDT> hierarchies = ObjectBuilder.GetInstance<IHierarchyServices<Unit>>().GetHierarchiesWithObject( a_request.UnitId );

				// The response keeps only each hierarchy's Id, in the order the service returned
				// them.
				return new GetHierarchiesForUnitResponse( hierarchies );
			}
		}

		/// <summary>
		/// Zwraca listę hierarchii dla podanego osoby.
		/// </summary>
		/// <param name="a_request">Obiekt zawierający nazwę konta osoby.</param>
		/// <returns>Zwraca obiekt <see cref="GetHierarchiesForPersonResponse"/></returns>
		public GetHierarchiesForPersonResponse GetPersonHierarchiesForPerson(GetHierarchiesForPersonRequest a_request)
		{
			using (SimpleDataContextManager.CreateScoped())
			{
				//pobranie obiektu osoby
				var person = ObjectBuilder.GetInstance<IPersonServices>().GetPerson(a_request.AccountName);

				//przekazanie danych do obiektu odpowiedzi
				if (person != null)
				{
					// Hierarchies are looked up through the Person-typed hierarchy service by the
					// person's numeric Id, not by the account name.
					return new GetHierarchiesForPersonResponse(ObjectBuilder.GetInstance<IHierarchyServices<Person>>().GetHierarchiesWithObject(person.Id));
				}

				// An unknown account name ends the call with an exception rather than an empty
				// list.
				throw new Exception("Nie odnaleziono szukanego użytkownika");
			}
		}
	}
}
