/*
 * WCF service for profile queries. It resolves the profile service layer once per instance, in its
 * constructor, and forwards each request to it. GetAllProfiles lists an account's profiles in an
 * application as of the current application date at midnight. GetPrimaryAccountProfile returns the
 * account's primary profile, or an empty response when there is none.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.ServiceModel;
using RentaRel.Framework;
using RentaRel.Framework.Data.ServiceModel;
using System.ServiceModel.Activation;
using ServiceExceptionHandler.Common;
using Role.Services.FaultContracts;


namespace Role.Services
{
    [HasDataContext]
    [ErrorServiceBehavior(FaultType = typeof(ProfileServiceFault))]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class ProfileService : IProfileService
    {
        /// <summary>
        /// Set once in the constructor and shared by both operations.
        /// </summary>
        private readonly Role.ServiceLayer.Interfaces.IProfileServices m_profileServices;

        public ProfileService()
        {
            m_profileServices = ObjectBuilder.GetInstance<Role.ServiceLayer.Interfaces.IProfileServices>();
        }

        public Contracts.ProfileService.GetProfilesResponse GetAllProfiles(Contracts.ProfileService.GetProfilesRequest a_request)
        {
            var response = new Contracts.ProfileService.GetProfilesResponse();

            // The date passed is the application's current date truncated to midnight; for
            // example, 14:30 on a given day becomes 00:00 on that day.
            var profilesFound = m_profileServices.Find_WCF(
                    a_request.AccountName,
                    a_request.AppId,
                    new DateTime(RentaRel.Framework.Environment.DateTimeApp.Now.Year, RentaRel.Framework.Environment.DateTimeApp.Now.Month, RentaRel.Framework.Environment.DateTimeApp.Now.Day, 0, 0, 0));

            // The result from Find_WCF is only enumerated here, and its items are copied into a
            // List because the response contract exposes a List.
            var result = new List<ServiceLayer.ProfileDT>();
            foreach (var profileDT in profilesFound)
            {
                result.Add(profileDT);
            }

            response.Profiles = result;

            return response;
        }

        public Contracts.ProfileService.GetPrimaryAccountProfileResponse GetPrimaryAccountProfile(Contracts.ProfileService.GetPrimaryAccountProfileRequest a_request)
        {
            var response = new Contracts.ProfileService.GetPrimaryAccountProfileResponse();

            var primaryProfileFound = m_profileServices.FindPrimaryProfile_WCF(a_request.AccountName, a_request.ApplicationId);

            // When nothing is found, Profile stays null and the caller gets an empty response
            // rather than a fault.
            if (primaryProfileFound != null)
            {
                response.Profile = primaryProfileFound;
            }
            
            return response;
        }
    }
}
