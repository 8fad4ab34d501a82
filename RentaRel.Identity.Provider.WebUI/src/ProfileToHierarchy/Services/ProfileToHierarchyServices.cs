/*
 * WCF service that finds the organizational unit linked to a profile. GetUnitForProfile opens a
 * scoped data context, loads the profile by id through the instance's IProfileServices and follows
 * Profile2Unit to its Unit. It returns only that unit's Id.
 */
using System.ServiceModel;
using System.ServiceModel.Activation;
using ProfileToHierarchy.ServiceLayer.DataTransfer;
using ProfileToHierarchy.ServiceLayer.Interfaces;
using ProfileToHierarchy.Services.GetUnitForProfile;
using ServiceExceptionHandler.Common;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ServiceModel;

namespace ProfileToHierarchy.Services
{
	[HasDataContext]
	[ErrorServiceBehavior(FaultType = typeof(FaultContracts.ProfileToHierarchyServicesFault))]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
	public class ProfileToHierarchyServices : IProfileToHierarchyServicesContract
	{
		/// <summary>
		/// This is resolved once per service instance, at construction, before any data context
		/// scope is opened.
		/// </summary>
		private readonly IProfileServices m_ProfileServices = ObjectBuilder.GetInstance<IProfileServices>();

		public GetUnitForProfileResponse GetUnitForProfile( GetUnitForProfileRequest a_request )
		{
			using ( SimpleDataContextManager.CreateScoped() )
			{
				var response = GetUnit( m_ProfileServices.GetProfileById_WCF( a_request.ProfileId ) );
				return new GetUnitForProfileResponse( response );
			}
		}

		private static UnitDT GetUnit( ProfileDT a_profile )
		{
			// A null profile, a missing Profile2Unit link or a missing Unit each give null, which
			// the response turns into a null UnitId.
			return a_profile != null && a_profile.Profile2Unit != null && a_profile.Profile2Unit.Unit != null ? a_profile.Profile2Unit.Unit : null;
		}
	}
}
