/*
 * Deletes the profile-to-unit bindings of one application with a native SQL DELETE on the current
 * session.
 */
namespace HierarchyToApplicationIntegration.DataAccess.Repositories
{
    #region References ...

    using HierarchyToApplicationIntegration.DomainModel.IRepositories;
    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities.NHibernate5;

    #endregion

    /// <summary>
    /// Profile Repository
    /// </summary>
    public class ProfileRepository : IProfileRepository
    {
        #region Methods

        public void DeleteProfileBindings(int a_applicationId)
        {
            // The join keeps only bindings whose P2U_PV_ID is a profile of this application.
            // Native SQL runs directly in the database, so entities already loaded in the session
            // are not updated.
            DataContext.Current().Session().CreateSQLQuery("DELETE Profile2UnitProfile2Unit" +
                                                           " FROM Profile2UnitProfile2Unit p"+
                                                           " JOIN RoleModuleProfile r ON (p.P2U_PV_ID = r.PROF_ID)"+
                                                           " WHERE r.PROF_APP_ID = :appId")
                                          .SetParameter("appId", a_applicationId)
                                          .ExecuteUpdate();
        }

        #endregion
    }
}
