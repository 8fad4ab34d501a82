/*
 * Answers read-only questions about workflow instances: their status, recorded exception, saved
 * state, ticket, definition snapshot and parent. Per-instance questions go to a lock or
 * persistence service that the configuration builds for the given instance id, and any failure is
 * rewrapped as WorkflowInstanceInformationServiceException carrying that id. Questions keyed by
 * data element and data-structure version run SQL against the WORKFLOW_PERSISTENCE data context.
 * When a state load fails, the activation request persister supplies the activation error text
 * that is added to the message.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Activities
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Framework.Data;
    using Framework.Data.ADO;
    using Workflow.Activities.Services;
    using WorkflowStateMachine;
    using WorkflowStateMachine.Exceptions;
    using VersionServer;
    using Workflow.Services.Activation;
    using Workflow.Services.Configuration;
    using Workflow.Services.Resources.Lang;
    using Workflow.Services.StateMachine;

    internal sealed class WorkflowInstanceInformation : IWorkflowInstanceInformation
    {
        /// <summary>
        /// The {0} placeholder is filled with a comma-separated list of parameter names built by
        /// GetWorkflowsStatus(params Guid[]).
        /// </summary>
        private static readonly String Sm_getInstancesStatusCommand = "SELECT WM_INSTANCE_ID,WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID IN ({0})";

        /// <summary>
        /// Rows come newest first, so the private GetWorflowInstanceId can fall back to index 0 as
        /// the most recently created instance.
        /// </summary>
        private static readonly String Sm_getInstanceIdsCommand = @"SELECT WI_INSTANCE_ID,WM_STATUS FROM WORKFLOW_INSTANCE INNER JOIN WORKFLOW_MONITOR ON WI_INSTANCE_ID=WM_INSTANCE_ID WHERE WI_PRIMARY_DATA_ELEMENT_ID=@WI_PRIMARY_DATA_ELEMENT_ID AND WI_PRIMARY_DATA_ELEMENT_VERSION_ID=@WI_PRIMARY_DATA_ELEMENT_VERSION_ID ORDER BY WI_INSTANCE_CREATED DESC";
        /// <summary>
        /// Same shape and ordering as the query above, but it joins WI_TYPE_ID to WDS_ID and also
        /// filters on WDS_VERSION_ID.
        /// </summary>
        private static readonly String Sm_getInstanceIdsByVersionCommand = @"SELECT WI_INSTANCE_ID,WM_STATUS FROM WORKFLOW_INSTANCE INNER JOIN WORKFLOW_MONITOR ON WI_INSTANCE_ID=WM_INSTANCE_ID INNER JOIN WORKFLOW_DEFINITION_SNAPSHOT ON WI_TYPE_ID=WDS_ID WHERE WDS_VERSION_ID=@WDS_VERSION_ID AND WI_PRIMARY_DATA_ELEMENT_ID=@WI_PRIMARY_DATA_ELEMENT_ID AND WI_PRIMARY_DATA_ELEMENT_VERSION_ID=@WI_PRIMARY_DATA_ELEMENT_VERSION_ID ORDER BY WI_INSTANCE_CREATED DESC";

        private readonly IVersionServerService m_versionServerService;

        private readonly IWorkflowServicesConfiguration m_servicesConfiguration;

        private readonly IWorkflowSnapshotService m_snapshotService;

        private readonly IWorkflowActivationRequestPersister m_activationRequestPersister;

        public WorkflowInstanceInformation(IVersionServerService a_versionServerService, IWorkflowSnapshotService a_snapshotService, IWorkflowActivationRequestPersister a_activationRequestPersister, IWorkflowServicesConfiguration a_servicesConfiguration)
        {
            m_versionServerService = a_versionServerService;
            m_servicesConfiguration = a_servicesConfiguration;
            m_activationRequestPersister = a_activationRequestPersister;
            m_snapshotService = a_snapshotService;
        }

        public ExecutionStatus GetWorkflowStatus(Guid a_instanceId)
        {
            // The configuration builds the lock service for this instance id; only the GetStatus
            // call is inside the try, so a failure while building the service is not rewrapped.
            var m_lockService = m_servicesConfiguration.LockService(null, a_instanceId);
            try
            {
                return m_lockService.GetStatus();
            }
            catch (Exception e)
            {
                throw new WorkflowInstanceInformationServiceException(WorkflowServices.BladPodczasPobieraniaStatusuProcesu, a_instanceId, e);
            }
        }

        public String GetWorkflowException(Guid a_instanceId)
        {
            var m_lockService = m_servicesConfiguration.LockService(null, a_instanceId);
            try
            {
                return m_lockService.GetException();
            }
            catch (Exception e)
            {
                throw new WorkflowInstanceInformationServiceException(WorkflowServices.BladPodczasPobieraniaWyjatkuWProcesie, a_instanceId, e);
            }
        }

        /// <summary>
        /// Returns an entry for every distinct requested id, including ids with no monitor row.
        /// </summary>
        public IDictionary<Guid, ExecutionStatus> GetWorkflowsStatus(params Guid[] a_instanceIds)
        {
            if (a_instanceIds == null)
            {
                throw new ArgumentNullException("a_instanceIds");
            }

            if (a_instanceIds.Length == 0)
            {
                return new Dictionary<Guid, ExecutionStatus>();
            }

            var counter = 0;
            // Parameter names carry no "@" here, and the counter gives them sequential names, so
            // three ids become p1, p2, p3. ToArray runs the lambda exactly once; enumerating the
            // sequence again would keep incrementing the counter and produce different names.
            var parameters = a_instanceIds.Select(e => new ADOParameter(String.Format("p{0}", ++counter), e, DbType.Guid)).ToArray();
            var results = new Dictionary<Guid, ExecutionStatus>(a_instanceIds.Length);
            // For the three ids above, the text ends in IN (@p1,@p2,@p3).
            var commandText = String.Format(Sm_getInstancesStatusCommand, String.Join(",", from e in parameters select "@" + e.Name));
            // Status lookup by id reads the WORKFLOW_PERSISTENCE context, like the data-element
            // lookups below.
            using (var reader = DataContext.Current("WORKFLOW_PERSISTENCE").ExecuteReader(commandText, parameters))
            {
                while (reader.Read())
                {
                    var id = reader.GetGuid(0);
                    var status = (ExecutionStatus) reader.GetInt32(1);
                    results.Add(id, status);
                }
            }

            // Duplicate input ids collapse in the HashSet, so each missing id is added only once.
            var notRecorded = new HashSet<Guid>(a_instanceIds);
            notRecorded.ExceptWith(results.Keys);
            foreach (var instanceId in notRecorded)
            {
                // Ids with no monitor row get the enum's zero value rather than being left out.
                results.Add(instanceId, default(ExecutionStatus));
            }

            return results;
        }

        public IStateRepresentation GetWorkflowState(Guid a_instanceId)
        {
            var m_persistenceService = m_servicesConfiguration.PersistenceService(null, a_instanceId);
            try
            {
                return m_persistenceService.LoadState();
            }
            catch (LoadWorkflowStateException e)
            {
                // Only a LoadWorkflowStateException has the activation error recorded for the
                // instance appended to the message. Any other failure, caught below, keeps the
                // plain resource message.
                throw new WorkflowInstanceInformationServiceException(GetActivationExceptionMessage(a_instanceId, WorkflowServices.NieMoznaZaladowacStanuProcesu), a_instanceId, e);
            }
            catch (Exception e)
            {
                throw new WorkflowInstanceInformationServiceException(WorkflowServices.NieMoznaZaladowacStanuProcesu, a_instanceId, e);
            }
        }

        /// <summary>
        /// Differs from GetWorkflowState on a LoadWorkflowStateException: it returns null when no
        /// activation error is recorded for the instance, and throws when one is.
        /// </summary>
        public IStateRepresentation TryGetWorkflowState(Guid a_instanceId)
        {
            var m_persistenceService = m_servicesConfiguration.PersistenceService(null, a_instanceId);
            try
            {
                return m_persistenceService.LoadState();
            }
            catch (LoadWorkflowStateException e)
            {
                // Reads the recorded activation error only after the load has failed, so a
                // successful load never queries the persister.
                var activationException = m_activationRequestPersister.GetException(a_instanceId);
                if (String.IsNullOrEmpty(activationException))
                {
                    return null;
                }
                else
                {
                    // Here the activation text is known to be non-empty, so the message always
                    // takes the error-details branch of GetActivationExceptionMessage.
                    throw new WorkflowInstanceInformationServiceException(GetActivationExceptionMessage(WorkflowServices.NieMoznaZaladowacStanuProcesu, activationException), a_instanceId, e);
                }
            }
            catch (Exception e)
            {
                throw new WorkflowInstanceInformationServiceException(WorkflowServices.NieMoznaZaladowacStanuProcesu, a_instanceId, e);
            }
        }

        public Ticket GetWorkflowTicket(Guid a_instanceId, out String a_userId, out ExecutionStatus a_workflowStatus, out DateTime? a_nextTimer)
        {
            var m_persistenceService = m_servicesConfiguration.PersistenceService(null, a_instanceId);
            try
            {
                return m_persistenceService.GetTicket(out a_userId, out a_workflowStatus, out a_nextTimer);
            }
            catch (Exception e)
            {
                throw new WorkflowInstanceInformationServiceException(WorkflowServices.NieUdaloSiePobracTicketuDlaProcesu, a_instanceId, e);
            }
        }

        public Guid? GetWorflowInstanceId(int a_elementId, VersionId a_dataStructureId)
        {
            var parameters = GetInstanceIdsCommandParameters(a_elementId, a_dataStructureId);

            // The callback throws when more than one instance counts as running, so that case
            // raises InvalidOperationException instead of returning an id.
            return GetWorflowInstanceId(Sm_getInstanceIdsCommand, parameters,
                () => { throw new InvalidOperationException(String.Format(WorkflowServices.NaElemencieDanychOId0DlaStrukturyDanych1DzialaWiecejNizJedenProces, a_elementId, a_dataStructureId)); });
        }

        public Guid? GetWorflowInstanceId(VersionId a_versionId, int a_elementId, VersionId a_dataStructureId)
        {
            var parameters = GetInstanceIdsByVersionCommandParameters(a_versionId, a_elementId, a_dataStructureId);
            return GetWorflowInstanceId(Sm_getInstanceIdsByVersionCommand, parameters,
                                        () => { throw new InvalidOperationException(String.Format(WorkflowServices.NaElemencieDanychOId0DlaStrukturyDanych1DzialaWiecejNizJedenProcesOWersji2, a_elementId, a_dataStructureId, a_versionId)); });
        }

        public IDictionary<Guid, ExecutionStatus> GetWorkflowsStatus(int a_elementId, VersionId a_dataStructureId)
        {
            var parameters = GetInstanceIdsCommandParameters(a_elementId, a_dataStructureId);
            // ToDictionary throws ArgumentException if the query returns the same instance id
            // twice; the ordering of the list is lost in the dictionary.
            return GetWorkflowsStatus(Sm_getInstanceIdsCommand, parameters).ToDictionary(e => e.Key, e => e.Value);
        }

        public IDictionary<Guid, ExecutionStatus> GetWorkflowsStatus(VersionId a_versionId, int a_elementId, VersionId a_dataStructureId)
        {
            var parameters = GetInstanceIdsByVersionCommandParameters(a_versionId, a_elementId, a_dataStructureId);
            return GetWorkflowsStatus(Sm_getInstanceIdsByVersionCommand, parameters).ToDictionary(e => e.Key, e => e.Value);
        }

        public WorkflowSnapshot GetWorkflowSnapshot(Guid a_instanceId)
        {
            // The persistence service reports the instance's type id, which is the same value the
            // version query joins to WDS_ID. Null means the instance has no snapshot to load.
            var persistenceService = m_servicesConfiguration.PersistenceService(null, a_instanceId);
            var snapshotId = persistenceService.GetTypeId();
            if (!snapshotId.HasValue)
            {
                return null;
            }

            return m_snapshotService.LoadSnapshot(snapshotId.Value);
        }

        public Tuple<Guid?, String> GetParent(Guid a_instanceId)
        {
            return m_activationRequestPersister.GetParent(a_instanceId);
        }

        private String GetActivationExceptionMessage(Guid a_instanceId, String a_message)
        {
            var activationException = m_activationRequestPersister.GetException(a_instanceId);
            return GetActivationExceptionMessage(a_message, activationException);
        }

        private static String GetActivationExceptionMessage(String a_message, String a_activationException)
        {
            // Builds the message as the given text, then one of two resource texts chosen by
            // whether activation text exists, then the activation text itself. A null or empty
            // activation text adds nothing at the end.
            return a_message + (String.IsNullOrEmpty(a_activationException) ? WorkflowServices.WDanychAktywacyjnychProcesuNieMaInformacjiOBledzie : WorkflowServices.WystapilBladPodczasAktywacjiSzczegolyBledu) + a_activationException;
        }

        private static ADOParameter[] GetInstanceIdsCommandParameters(int a_elementId, VersionId a_dataStructureId)
        {
            // Names here include the "@", unlike the generated IN-list parameters. A null or empty
            // VersionId throws ArgumentNullException through the throw expression while the array
            // is being built.
            return new[]
            {
                new ADOParameter("@WI_PRIMARY_DATA_ELEMENT_ID", a_elementId, DbType.Int32),
                new ADOParameter("@WI_PRIMARY_DATA_ELEMENT_VERSION_ID", VersionId.IsNullOrEmpty(a_dataStructureId) ? throw new ArgumentNullException("a_dataStructureId") : (a_dataStructureId.Id), DbType.Guid)
            };
        }

        private static ADOParameter[] GetInstanceIdsByVersionCommandParameters(VersionId a_versionId, int a_elementId, VersionId a_dataStructureId)
        {
            return new[]
            {
                new ADOParameter("@WDS_VERSION_ID", VersionId.IsNullOrEmpty(a_versionId) ? throw new ArgumentNullException("a_versionId") : (a_versionId.Id), DbType.Guid),
                new ADOParameter("@WI_PRIMARY_DATA_ELEMENT_ID", a_elementId, DbType.Int32),
                new ADOParameter("@WI_PRIMARY_DATA_ELEMENT_VERSION_ID", VersionId.IsNullOrEmpty(a_dataStructureId) ? throw new ArgumentNullException("a_dataStructureId") : (a_dataStructureId.Id), DbType.Guid)
            };
        }

        /// <summary>
        /// Picks one instance from rows ordered newest first. No rows returns null and one row
        /// returns its id. Otherwise rows whose status value is below 64 form running: exactly one
        /// is returned, and none falls back to the newest row. For example, statuses 70, 12, 65
        /// give running = [12] and the second id. More than one calls the callback; both callers
        /// pass callbacks that throw.
        /// </summary>
        private static Guid? GetWorflowInstanceId(String a_query, ADOParameter[] a_parameters, Action onFailedToDetermineInstance)
        {
            var results = GetWorkflowsStatus(a_query, a_parameters);

            if (results.Count == 0)
            {
                return null;
            }

            if (results.Count == 1)
            {
                return results[0].Key;
            }

            var running = results.Where(e => (int) e.Value < 64).ToArray();
            if (running.Length > 1)
            {
                onFailedToDetermineInstance();
            }

            if (running.Length == 1)
            {
                return running[0].Key;
            }

            // This is reached only when no row has a status below 64, or when the callback
            // returned without throwing.
            return results[0].Key;
        }

        /// <summary>
        /// Returns a list rather than a dictionary so the ORDER BY of the query is preserved for
        /// GetWorflowInstanceId.
        /// </summary>
        private static IList<KeyValuePair<Guid, ExecutionStatus>> GetWorkflowsStatus(String a_query, ADOParameter[] a_parameters)
        {
            var results = new List<KeyValuePair<Guid, ExecutionStatus>>();
            using (var reader = DataContext.Current("WORKFLOW_PERSISTENCE").ExecuteReader(a_query, a_parameters))
            {
                while (reader.Read())
                {
                    var id = reader.GetGuid(0);
                    var status = (ExecutionStatus) reader.GetInt32(1);
                    results.Add(new KeyValuePair<Guid, ExecutionStatus>(id, status));
                }
            }

            return results;
        }
    }
}
