/*
 * Keeps the WORKFLOW_COMPONENT table as a registry of live components, keyed by component name.
 * UpdateComponentAvailability upserts a row and sets its timestamp to 11 seconds past the current
 * UTC time. DeleteDisconnectedComponents removes every row whose timestamp has already passed. A
 * component stays listed only while it is refreshed more often than every 11 seconds, which the
 * 10-second availability thread does. Every statement runs through the WORKFLOW_TASKS data
 * context.
 */
using System;
using System.Data;

using RentaRel.BusinessPlatform.Core.Configuration;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal sealed class AvailableComponentsService : IAvailableComponentsService
    {
        private static readonly string Sm_delete =
            "DELETE WORKFLOW_COMPONENT WHERE WC_NAME=@WC_NAME";

        /// <summary>
        /// Example: a row refreshed at time t holds t+11s. If no refresh arrives, the first cleanup
        /// after t+11s deletes it.
        /// </summary>
        private static readonly string Sm_deleteDisconnected =
            "DELETE WORKFLOW_COMPONENT WHERE WC_TIMESTAMP<SYSUTCDATETIME()";

        /// <summary>
        /// HOLDLOCK makes the existence check and the insert or update one serialized step, so two
        /// concurrent refreshes of the same name cannot both insert a row.
        /// </summary>
        private static readonly string Sm_merge =
            @"MERGE WORKFLOW_COMPONENT WITH (HOLDLOCK) T USING (SELECT @WC_NAME,@WC_OWNER_ID,@WC_ADDRESS,@WC_COMPONENT_TYPE) S (WC_NAME,WC_OWNER_ID,WC_ADDRESS,WC_COMPONENT_TYPE) ON T.WC_NAME=S.WC_NAME WHEN MATCHED THEN UPDATE SET WC_OWNER_ID=S.WC_OWNER_ID,WC_ADDRESS=S.WC_ADDRESS,WC_TIMESTAMP=DATEADD(s,11,SYSUTCDATETIME()),WC_COMPONENT_TYPE=S.WC_COMPONENT_TYPE WHEN NOT MATCHED THEN INSERT (WC_NAME,WC_OWNER_ID,WC_ADDRESS,WC_TIMESTAMP,WC_COMPONENT_TYPE) VALUES (S.WC_NAME,S.WC_OWNER_ID,S.WC_ADDRESS,DATEADD(s,11,SYSUTCDATETIME()),S.WC_COMPONENT_TYPE);";

        private readonly string m_connectionString;

        /// <summary>
        /// Resolved on each access rather than cached, so each call uses the data context that is
        /// current at that moment.
        /// </summary>
        private IDataContext ComponentsDataContext => DataContext.Current("WORKFLOW_TASKS");

        public AvailableComponentsService(IConnectionStringsConfiguration a_connectionStringsConfiguration)
        {
            m_connectionString = a_connectionStringsConfiguration.BusinessDatabaseConnectionString;
        }
        
        public void DeleteDisconnectedComponents()
            => ComponentsDataContext.ExecuteNonQuery(Sm_deleteDisconnected);

        public void UpdateComponentAvailability(ComponentInfo componentInfo)
        {
            var parameters = new ADOParameter[]
            {
                new ADOParameter("@WC_NAME", componentInfo.Name, DbType.String),
                new ADOParameter("@WC_OWNER_ID", componentInfo.IsWorker ? (object)componentInfo.OwnerId.Value : DBNull.Value, DbType.Guid),
                new ADOParameter("@WC_ADDRESS", componentInfo.Address, DbType.String),
                new ADOParameter("@WC_COMPONENT_TYPE", (int)componentInfo.ComponentType, DbType.Int32)
            };

            ComponentsDataContext.ExecuteNonQuery(Sm_merge, parameters);
        }

        public void DeleteComponent(ComponentInfo componentInfo)
        {
            var parameters = new ADOParameter[]
            {
                new ADOParameter("@WC_NAME", componentInfo.Name, DbType.String),
            };

            ComponentsDataContext.ExecuteNonQuery(Sm_delete, parameters);
        }
    }
}
