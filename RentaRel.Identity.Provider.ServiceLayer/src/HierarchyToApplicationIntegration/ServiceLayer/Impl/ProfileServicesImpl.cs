/*
 * Removes all profile bindings of one application inside a single data context transaction, and
 * only for callers in the VIP_USER_EDT role.
 */
using System.Security.Permissions;
using HierarchyToApplicationIntegration.DomainModel.IRepositories;
using HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;
using HierarchyToApplicationIntegration.ServiceLayer.Interfaces;
using RentaRel.Framework.Data;

namespace HierarchyToApplicationIntegration.ServiceLayer.Impl
{
    public class ProfileServicesImpl : IProfileServices
    {
        private readonly IProfileRepository m_profileRepository;
        
        public ProfileServicesImpl(IProfileRepository a_profileRepository)
        {
            m_profileRepository = a_profileRepository;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public void DeleteProfileBindings(int a_applicationId)
        {
            using (ITransaction tx = DataContext.Current().BeginTransaction())
            {
                m_profileRepository.DeleteProfileBindings(a_applicationId);
                // Commit is reached only if the repository call returns; if that call throws, the
                // using block disposes the transaction without committing it.
                tx.Commit();
            }
        }
    }
}
