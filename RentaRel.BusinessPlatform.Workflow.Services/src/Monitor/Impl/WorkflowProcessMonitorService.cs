/*
 * Reads workflow monitoring data from the "WORKFLOW_TASKS" data context and from the snapshot,
 * instance-information and activation-request services. GetData composes the paged list query from
 * Sm_dataQuery, a sanitised sort column and the WHERE text and parameters that BuildRestrict adds
 * to a shared parameter list. It then maps each row through CreateWorkflowDataItem. GetDetails
 * reads one joined row and attaches executions from GetExecutions, which labels each execution
 * with a type id read from the tracking service. The AreAllInstances* checks format id and status
 * lists into count queries and require every id to match. Related-instance and state-name lookups
 * walk the activation-request tree or the workflow definition snapshots.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Activities.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
using RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Data.ServiceModel;
using RentaRel.WorkflowStateMachine;
using RentaRel.WorkflowStateMachine.Impl.Database;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Impl
{
   [HasDataContext]
   internal class WorkflowProcessMonitorService : IWorkflowProcessMonitorService
   {
      private static readonly String Sm_dataQuery = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY {0} {1}) ROW_NUMBER,WAR_QUEUE_ID,WAR_INSTANCE_ID,WAR_VERSION_ID,WAR_VERSION_NAME,WI_PRIMARY_DATA_ELEMENT_ID,WI_PRIMARY_DATA_ELEMENT_TABLE,WAR_ACTIVATION_STATUS,WM_STATUS,WI_CURRENT_STATE,WI_NEXT_TIMER,WI_FORM_ID,WAR_DATE_ADDED,WI_INSTANCE_CREATED,WM_STATUS_CHANGED,WM_WORKER_STAMP,WM_WORKER_LOCKED,ISNULL(WM_EXCEPTION,WAR_EXCEPTION) WM_EXCEPTION,WM_EXCEPTION_OPERATION," +
                                                      String.Format("CASE WHEN {0}={1} AND NOT EXISTS(SELECT {2} FROM {3} WHERE {4}>=SYSUTCDATETIME() AND {5} LIKE {6}+'.%') THEN 1 ELSE 0 END WM_WORKER_OFFLINE", WorkflowMonitorTableDefinition.C_STATUS, 4, "WC_ID", WorkflowComponentTableDefinition.Table, "WC_TIMESTAMP", WorkflowMonitorTableDefinition.C_WORKER_STAMP, WorkflowComponentTableDefinition.C_NAME) +
                                                      " FROM vwWorkflowActivationRequest LEFT JOIN vwWorkflowInstance ON WAR_INSTANCE_ID=WI_INSTANCE_ID LEFT JOIN vwWorkflowMonitor ON WAR_INSTANCE_ID=WM_INSTANCE_ID{2}) T WHERE ROW_NUMBER>=@ROW_FROM AND ROW_NUMBER<@ROW_TO ORDER BY ROW_NUMBER";

      /// <summary>
      /// Returns one row per execution of the instance. The correlated subquery picks the highest
      /// tracking id that is at or before the execution's own tracking id and has tracking status 1
      /// or 4096. It exposes that id as WE_TYPE_TRACKING_ID. Each date parameter switches its bound
      /// off when it is NULL. Both bounds compare the execution's begin date, and both are
      /// exclusive. For example, a from date of 10:00 drops an execution that began exactly at
      /// 10:00.
      /// </summary>
      private static readonly String Sm_executionsQuery = "SELECT " + WorkflowExecutionsTableDefinition.C_EXECUTION + "," + WorkflowExecutionsTableDefinition.C_STATUS_BEGIN + "," + WorkflowExecutionsTableDefinition.C_DATE_BEGIN + "," + WorkflowExecutionsTableDefinition.C_STATUS_END + "," + WorkflowExecutionsTableDefinition.C_DATE_END +
                                                          ",(SELECT MAX(" + WorkflowTrackingTableDefinition.C_TRACKING_ID + ") FROM " + WorkflowTrackingTableDefinition.Table + " WHERE " + WorkflowTrackingTableDefinition.C_INSTANCE_ID + "=" + WorkflowExecutionsTableDefinition.C_INSTANCE_ID +
                                                          " AND " + WorkflowTrackingTableDefinition.C_TRACKING_ID + "<=" + WorkflowExecutionsTableDefinition.C_TRACKING_ID + $" AND {WorkflowTrackingTableDefinition.C_STATUS} IN (1,4096)) AS {WE_TYPE_TRACKING_ID}" +
                                                          " FROM " + WorkflowExecutionsTableDefinition.Table +
                                                          " WHERE " + WorkflowExecutionsTableDefinition.C_INSTANCE_ID + "=@" + WorkflowExecutionsTableDefinition.C_INSTANCE_ID +
                                                          " AND (@" + WorkflowExecutionsTableDefinition.C_DATE_BEGIN + " IS NULL OR " + WorkflowExecutionsTableDefinition.C_DATE_BEGIN + ">@" + WorkflowExecutionsTableDefinition.C_DATE_BEGIN + ")" +
                                                          " AND (@" + WorkflowExecutionsTableDefinition.C_DATE_END + " IS NULL OR " + WorkflowExecutionsTableDefinition.C_DATE_BEGIN + "<@" + WorkflowExecutionsTableDefinition.C_DATE_END + ")";

      /// <summary>
      /// The activation request view drives the query and the other views are left-joined, so a
      /// request with no instance, monitor or snapshot row still returns a row with NULLs there.
      /// WDS_CREATED comes from the snapshot matched on the instance type id.
      /// </summary>
      private static readonly String Sm_detailsQuery = "SELECT vwWorkflowActivationRequest.*,vwWorkflowInstance.*,vwWorkflowMonitor.*,WDS_CREATED FROM vwWorkflowActivationRequest LEFT JOIN vwWorkflowInstance ON WAR_INSTANCE_ID=WI_INSTANCE_ID LEFT JOIN vwWorkflowMonitor ON WAR_INSTANCE_ID=WM_INSTANCE_ID LEFT JOIN vwWorkflowDefinitionSnapshot ON WI_TYPE_ID=WDS_ID WHERE WAR_INSTANCE_ID=@WAR_INSTANCE_ID";
      /// <summary>
      /// {0} takes a comma-separated list of status numbers and {1} takes ids joined by "','"
      /// inside the literal quotes. For example, ids a and b become IN ('a','b'). The result counts
      /// monitor rows, not distinct ids.
      /// </summary>
      private static readonly String Sm_statusCheckQuery = "SELECT COUNT(" + WorkflowMonitorTableDefinition.C_INSTANCE_ID + ") FROM " + WorkflowMonitorTableDefinition.Table + " WHERE " + WorkflowMonitorTableDefinition.C_STATUS + " IN ({0}) AND " + WorkflowMonitorTableDefinition.C_INSTANCE_ID + " IN ('{1}')";

      /// <summary>
      /// The inner join with the instance table means only ids that also have an instance row are
      /// counted.
      /// </summary>
      private static readonly String Sm_instantiatedStatusCheckQuery = "SELECT COUNT(" + WorkflowMonitorTableDefinition.C_INSTANCE_ID + ") FROM " + WorkflowMonitorTableDefinition.Table + " INNER JOIN " + WorkflowInstanceTableDefinition.Table + " ON " + WorkflowMonitorTableDefinition.C_INSTANCE_ID + "=" + WorkflowInstanceTableDefinition.C_INSTANCE_ID + " WHERE " + WorkflowMonitorTableDefinition.C_STATUS + " IN ({0}) AND " + WorkflowMonitorTableDefinition.C_INSTANCE_ID + " IN ('{1}')";
      /// <summary>
      /// Narrows the instantiated check further to instances that have a non-null current state.
      /// </summary>
      private static readonly String Sm_persistedStatusCheckQuery = Sm_instantiatedStatusCheckQuery + " AND " + WorkflowInstanceTableDefinition.C_CURRENT_STATE + " IS NOT NULL";

      /// <summary>
      /// Same list format as the monitor check, but it counts activation requests by activation
      /// status.
      /// </summary>
      private static readonly String Sm_activationStatusCheckQuery = "SELECT COUNT(" + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + ") FROM " + WorkflowActivationRequestTableDefinition.Table + " WHERE " + WorkflowActivationRequestTableDefinition.C_ACTIVATION_STATUS + " IN ({0}) AND " + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + " IN ('{1}')";

      private static readonly String Sm_relatedInstancesQuery = "DECLARE @ROOT uniqueidentifier WITH TREE AS " +
                                                                "(SELECT " + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + " ROOT," + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + "," + WorkflowActivationRequestTableDefinition.C_PARENT_INSTANCE_ID +
                                                                ",0 LEVEL FROM " + WorkflowActivationRequestTableDefinition.Table +
                                                                " WHERE " + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + "=@" + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID +
                                                                " UNION ALL" +
                                                                " SELECT ROOT," + WorkflowActivationRequestTableDefinition.Table + "." + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + "," + WorkflowActivationRequestTableDefinition.Table + "." + WorkflowActivationRequestTableDefinition.C_PARENT_INSTANCE_ID + ",LEVEL+1 FROM " + WorkflowActivationRequestTableDefinition.Table + "" +
                                                                " INNER JOIN TREE ON TREE." + WorkflowActivationRequestTableDefinition.C_PARENT_INSTANCE_ID + "=" + WorkflowActivationRequestTableDefinition.Table + "." + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + ")" +
                                                                " SELECT TOP 1 @ROOT=" + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + " FROM TREE WHERE @" + PARENT_LEVEL + " IS NULL OR " + LEVEL + "<=@" + PARENT_LEVEL + " ORDER BY " + LEVEL + " DESC OPTION (MAXRECURSION 0);" +
                                                                "WITH TREE AS " +
                                                                "(SELECT " + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + " ROOT," + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + "," + WorkflowActivationRequestTableDefinition.C_QUEUE_ID +
                                                                ",0 LEVEL FROM " + WorkflowActivationRequestTableDefinition.Table +
                                                                " WHERE " + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + "=@ROOT" +
                                                                " UNION ALL" +
                                                                " SELECT ROOT," + WorkflowActivationRequestTableDefinition.Table + "." + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + "," + WorkflowActivationRequestTableDefinition.Table + "." + WorkflowActivationRequestTableDefinition.C_QUEUE_ID + ",LEVEL+1 FROM " + WorkflowActivationRequestTableDefinition.Table + "" +
                                                                " INNER JOIN TREE ON TREE." + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + "=" + WorkflowActivationRequestTableDefinition.Table + "." + WorkflowActivationRequestTableDefinition.C_PARENT_INSTANCE_ID + ")" +
                                                                " SELECT * FROM (SELECT " + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + "," + WorkflowActivationRequestTableDefinition.C_QUEUE_ID + ",LEVEL-(SELECT LEVEL FROM TREE WHERE TREE." + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + "=@" + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID + ") " + LEVEL +
                                                                " FROM TREE) AS T WHERE @" + CHILD_LEVEL + " IS NULL OR " + LEVEL + "<=@" + CHILD_LEVEL + " ORDER BY ABS(" + LEVEL + ") ASC, " + WorkflowActivationRequestTableDefinition.C_QUEUE_ID + " DESC OPTION (MAXRECURSION 0)";

      /// <summary>
      /// Ordinal of WAR_INSTANCE_ID in the Sm_dataQuery result, which follows ROW_NUMBER at 0 and
      /// WAR_QUEUE_ID at 1.
      /// </summary>
      private const Int32 INSTANCE_ID_COLUMN_INDEX = 2;
      /// <summary>
      /// Alias of the tracking-id subquery column in Sm_executionsQuery, which GetExecutions reads
      /// by this name.
      /// </summary>
      private const String WE_TYPE_TRACKING_ID = "WE_TYPE_TRACKING_ID";

      /// <summary>
      /// Alias of the computed worker-offline flag, which is read back in CreateWorkflowDataItem.
      /// </summary>
      private const String WM_WORKER_OFFLINE = "WM_WORKER_OFFLINE";

      /// <summary>
      /// Alias of the paging row number, and the names of the inclusive lower and exclusive upper
      /// paging parameters.
      /// </summary>
      private const String ROW_NUMBER = "ROW_NUMBER";
      private const String ROW_FROM = "ROW_FROM";
      private const String ROW_TO = "ROW_TO";

      /// <summary>
      /// Level column and the parameter names that bound how far GetRelatedInstances climbs to
      /// parents and descends to children.
      /// </summary>
      private const String LEVEL = "LEVEL";
      private const String PARENT_LEVEL = "PARENT_LEVEL";
      private const String CHILD_LEVEL = "CHILD_LEVEL";

      private readonly IWorkflowInstanceInformation m_instanceInformation;
      private readonly IWorkflowSnapshotService m_snapshotService;
      private readonly IWorkflowActivationRequestPersister m_activationRequestPersister;
      private readonly IWorkflowServicesConfiguration m_servicesConfiguration;

      /// <summary>
      /// Resolved through DataContext.Current on every access, and this class keeps no reference to
      /// it.
      /// </summary>
      private IDataContext ProcessMonitorContext
      {
         get { return DataContext.Current("WORKFLOW_TASKS"); }
      }

      /// <summary>
      /// Resolves all four collaborators from ObjectBuilder and forwards them to the main
      /// constructor.
      /// </summary>
      public WorkflowProcessMonitorService() : this(ObjectBuilder.GetInstance<IWorkflowInstanceInformation>(), ObjectBuilder.GetInstance<IWorkflowSnapshotService>(),
                                                    ObjectBuilder.GetInstance<IWorkflowActivationRequestPersister>(), ObjectBuilder.GetInstance<IWorkflowServicesConfiguration>())
      {
      }

      /// <summary>
      /// Stores the collaborators as given, without checking them.
      /// </summary>
      public WorkflowProcessMonitorService(IWorkflowInstanceInformation a_instanceInformation, IWorkflowSnapshotService a_snapshotService, IWorkflowActivationRequestPersister a_activationRequestPersister, IWorkflowServicesConfiguration a_servicesConfiguration)
      {
         m_instanceInformation = a_instanceInformation;
         m_snapshotService = a_snapshotService;
         m_activationRequestPersister = a_activationRequestPersister;
         m_servicesConfiguration = a_servicesConfiguration;
      }

      /// <summary>
      /// GetVersion yields a pair: Item1 is the version id passed to the snapshot service and Item2
      /// becomes Name. With no version, only InstanceId is filled. The instance's own snapshot is
      /// preferred. When it is absent, the snapshot for the version is fetched or created, and its
      /// Id becomes TypeId.
      /// </summary>
      public WorkflowInfo GetInfo(Guid a_instanceId)
      {
         var l_state = m_activationRequestPersister.GetVersion(a_instanceId);

         if (l_state == null)
         {
            return new WorkflowInfo { InstanceId = a_instanceId };
         }

         var l_instanceSnapshot = m_instanceInformation.GetWorkflowSnapshot(a_instanceId);

         if (l_instanceSnapshot == null)
         {
            l_instanceSnapshot = m_snapshotService.GetOrCreate(l_state.Item1);
         }

         return new WorkflowInfo 
         { 
            InstanceId = a_instanceId,
            Name = l_state.Item2,
            TypeId = l_instanceSnapshot.Id
         };
      }

      /// <summary>
      /// Delegates directly to the instance-information service.
      /// </summary>
      public ExecutionStatus GetWorkflowStatus(Guid a_workflowInstaceId)
      {
         return m_instanceInformation.GetWorkflowStatus(a_workflowInstaceId);
      }

      /// <summary>
      /// Returns the date the activation request was added, as held by the activation-request
      /// persister.
      /// </summary>
      public DateTime GetQueuedDate(Guid a_workflowInstaceId)
      {
         return m_activationRequestPersister.GetDateAdded(a_workflowInstaceId);
      }

      /// <summary>
      /// Takes a version id, fetches or creates its snapshot through GetOrCreate, and returns that
      /// snapshot's XML.
      /// </summary>
      public string GetDefinition(Guid a_versionId)
      {
         return m_snapshotService.GetOrCreate(a_versionId).Xml;
      }

      /// <summary>
      /// Takes a snapshot id rather than a version id, and uses LoadSnapshot instead of
      /// GetOrCreate.
      /// </summary>
      public string GetSnapshot(Guid a_id)
      {
         return m_snapshotService.LoadSnapshot(a_id).Xml;
      }

      /// <summary>
      /// Only the first row is read, and null is returned when the instance has no activation
      /// request. Columns of the activation request view are read by ordinal with the plain typed
      /// getters. Columns from the left-joined views use the name-based overloads, which yield
      /// nullable values. For example, a missing monitor row gives ProcessStatus 0 through
      /// GetValueOrDefault. The date range is passed on only to GetExecutions.
      /// </summary>
      public DetailsDataItem GetDetails(Guid a_instanceId, DateTime? a_dateFrom = null, DateTime? a_dateTo = null)
      {
         var l_parameters = new[] { new ADOParameter("@WAR_INSTANCE_ID", a_instanceId, DbType.Guid) };

         using (var l_reader = ProcessMonitorContext.ExecuteReader(Sm_detailsQuery, l_parameters))
         {
            if (l_reader.Read())
            {
               // Built from the three primary-data-element columns and kept only when HasValue
               // reports true; otherwise PrimaryDataElement is set to null.
               var l_primaryDataElement = new DetailsDataItem.DataElement
               {
                  PrimaryDataElementId = l_reader.GetInt32(WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_ID),
                  PrimaryDataElementTable = l_reader.GetString(WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_TABLE),
                  PrimaryDataElementVersionId = l_reader.GetGuid(WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_VERSION_ID)
               };

               var l_detailsDataItem = new DetailsDataItem
               {
                  ActivationData = l_reader.GetString(WorkflowActivationRequestTableDefinition.C_DATA),
                  ActivationException = l_reader.GetString(WorkflowActivationRequestTableDefinition.C_EXCEPTION),
                  ActivationStatus = (WorkflowActivationStatus)l_reader.GetByte(l_reader.GetOrdinal(WorkflowActivationRequestTableDefinition.C_ACTIVATION_STATUS)),
                  InstanceCreated = l_reader.GetDateTime(WorkflowInstanceTableDefinition.C_INSTANCE_CREATED),
                  CurrentData = l_reader.GetString(WorkflowInstanceTableDefinition.C_CURRENT_DATA),
                  CurrentState = l_reader.GetString(WorkflowInstanceTableDefinition.C_CURRENT_STATE),
                  DateAdded = l_reader.GetDateTime(l_reader.GetOrdinal(WorkflowActivationRequestTableDefinition.C_DATE_ADDED)),
                  Exception = l_reader.GetString(WorkflowMonitorTableDefinition.C_EXCEPTION),
                  ExceptionOperation = l_reader.GetString(WorkflowMonitorTableDefinition.C_EXCEPTION_OPERATION),
                  FixedWorker = l_reader.GetString(WorkflowActivationRequestTableDefinition.C_FIXED_WORKER),
                  FormId = l_reader.GetGuid(WorkflowInstanceTableDefinition.C_FORM_ID),
                  InstanceId = l_reader.GetGuid(l_reader.GetOrdinal(WorkflowActivationRequestTableDefinition.C_INSTANCE_ID)),
                  InvokeType = (WorkflowInvokeType)l_reader.GetByte(l_reader.GetOrdinal(WorkflowActivationRequestTableDefinition.C_INVOKE_TYPE)),
                  NextTimer = l_reader.GetDateTime(WorkflowInstanceTableDefinition.C_NEXT_TIMER),
                  ParentInstanceId = l_reader.GetGuid(WorkflowActivationRequestTableDefinition.C_PARENT_INSTANCE_ID),
                  ParentOperation = l_reader.GetString(WorkflowActivationRequestTableDefinition.C_PARENT_OPERATION),
                  PrimaryDataElement = l_primaryDataElement.HasValue() ? l_primaryDataElement : null,
                  ProcessStatus = (ExecutionStatus)l_reader.GetInt32(WorkflowMonitorTableDefinition.C_STATUS).GetValueOrDefault(),
                  ProcessStatusChanged = l_reader.GetDateTime(WorkflowMonitorTableDefinition.C_STATUS_CHANGED),
                  QueueId = l_reader.GetInt32(l_reader.GetOrdinal(WorkflowActivationRequestTableDefinition.C_QUEUE_ID)),
                  SnapshotCreated = l_reader.GetDateTime(WorkflowDefinitionSnapshotTableDefinition.C_CREATED),
                  StateChanged = l_reader.GetDateTime(WorkflowInstanceTableDefinition.C_STATE_CHANGED),
                  TypeId = l_reader.GetGuid(WorkflowInstanceTableDefinition.C_TYPE_ID),
                  UserId = l_reader.GetString(WorkflowInstanceTableDefinition.C_USER_ID),
                  VersionId = l_reader.GetGuid(l_reader.GetOrdinal(WorkflowActivationRequestTableDefinition.C_VERSION_ID)),
                  VersionName = l_reader.GetString(WorkflowActivationRequestTableDefinition.C_VERSION_NAME),
                  WorkerLocked = l_reader.GetDateTime(WorkflowMonitorTableDefinition.C_WORKER_LOCKED),
                  WorkerStamp = l_reader.GetString(WorkflowMonitorTableDefinition.C_WORKER_STAMP)
               };

               // Executions come from a separate query, issued while this reader is still open.
               l_detailsDataItem.Executions = GetExecutions(a_instanceId, a_dateFrom, a_dateTo);
               
               return l_detailsDataItem;
            }
         }

         return null;
      }

      /// <summary>
      /// Both the sort column and the direction are spliced into the SQL text, not bound as
      /// parameters. Any sort name that is empty or contains a character other than a letter, digit
      /// or underscore therefore falls back to the queue id. Any failure, including the null-filter
      /// check in BuildRestrict, is rethrown wrapped in WorkflowProcessMonitorRuntimeException.
      /// </summary>
      public WorkflowDataItem[] GetData(WorkflowQueryFilter a_filter, String a_orderBy, Boolean a_orderAscending, Int32 a_page, Int32 a_count)
      {
         try
         {
            var l_orderBy = String.IsNullOrEmpty(a_orderBy) || !a_orderBy.All(c => Char.IsLetterOrDigit(c) || c == '_') ? WorkflowActivationRequestTableDefinition.C_QUEUE_ID : a_orderBy;
            var l_ascendingDesc = a_orderAscending ? "ASC" : "DESC";

            // The page index is zero-based. For example, page 2 with count 25 gives from 51 and to
            // 76, which selects rows 51 to 75.
            var l_from = (a_page * a_count) + 1;
            var l_to = l_from + a_count;

            var l_parameters = new List<ADOParameter> { new ADOParameter("@" + ROW_FROM, l_from, DbType.Int32), new ADOParameter("@" + ROW_TO, l_to, DbType.Int32) };

            var l_command = ProcessMonitorContext.GetCommand();
            // BuildRestrict appends its filter parameters to l_parameters while the text is
            // formatted, so the same list must be the one passed to ExecuteReader below.
            l_command.CommandText = String.Format(Sm_dataQuery, l_orderBy, l_ascendingDesc, BuildRestrict(a_filter, l_parameters));
            // Sets a 180-second timeout on this one command.
            l_command.CommandTimeout = 180;

            var l_dataTable = new DataTable("table");

            using (var l_reader = ProcessMonitorContext.ExecuteReader(l_command, l_parameters))
            {
               l_dataTable.Load(l_reader);
            }

            if (l_dataTable.Rows.Count == 0)
            {
               return new WorkflowDataItem[0];
            }

            // The row number is passed separately so that CreateWorkflowDataItem can map DBNull to
            // 0.
            return l_dataTable.Rows.OfType<DataRow>().Select(r => CreateWorkflowDataItem(r, r[ROW_NUMBER])).ToArray();
         }
         catch (Exception e)
         {
            throw new WorkflowProcessMonitorRuntimeException(WorkflowServices.BladPodczasPobieraniaListyProcesow, e);
         }
      }

      /// <summary>
      /// True only when the number of matching rows equals the array length. A duplicated id adds
      /// to Length but not to the number of matching rows, so it makes the result false.
      /// </summary>
      public bool AreAllInstancesRestartable(Guid[] a_instanceIds)
      {
         return ExecuteCountQueryAndCheck(Sm_instantiatedStatusCheckQuery, a_instanceIds, ExecutionStatusExtensions.Restartable);
      }

      public bool AreAllInstancesResumable(Guid[] a_instanceIds)
      {
         // Uses the same Restartable status set as the restart check, but through the persisted
         // query, which also requires a current state.
         return ExecuteCountQueryAndCheck(Sm_persistedStatusCheckQuery, a_instanceIds, ExecutionStatusExtensions.Restartable);
      }

      public bool AreAllInstancesStoppable(Guid[] a_instanceIds)
      {
         return ExecuteCountQueryAndCheck(Sm_statusCheckQuery, a_instanceIds, ExecutionStatusExtensions.Stoppable);
      }

      public bool AreAllInstancesAbortable(Guid[] a_instanceIds)
      {
         return ExecuteCountQueryAndCheck(Sm_statusCheckQuery, a_instanceIds, ExecutionStatusExtensions.Abortable);
      }

      public bool AreAllInstancesDestroyable(Guid[] a_instanceIds)
      {
         return ExecuteCountQueryAndCheck(Sm_statusCheckQuery, a_instanceIds, ExecutionStatusExtensions.Destroyable);
      }

      public bool AreAllInstancesReactivatable(Guid[] a_instanceIds)
      {
         // Matches on the single activation status Error instead of execution-status flags.
         return ExecuteCountQueryAndCheck(Sm_activationStatusCheckQuery, a_instanceIds, WorkflowActivationStatus.Error);
      }

      public Guid[] GetRelatedInstances(Guid a_instanceId, Int32? a_parentLevel = null, Int32? a_childLevel = null)
      {
         var l_result = new List<Guid>();

         var l_parameters = new[]
         {
            new ADOParameter("@"+WorkflowActivationRequestTableDefinition.C_INSTANCE_ID, a_instanceId, DbType.Guid),
            new ADOParameter("@" + PARENT_LEVEL, a_parentLevel.HasValue ? (Object)a_parentLevel : DBNull.Value,DbType.Int32),
            new ADOParameter("@" + CHILD_LEVEL, a_childLevel.HasValue ? (Object)a_childLevel : DBNull.Value,DbType.Int32)
         };

         using (var l_reader = ProcessMonitorContext.ExecuteReader(Sm_relatedInstancesQuery, l_parameters))
         {
            while (l_reader.Read())
            {
               l_result.Add(l_reader.GetGuid(0));
            }
         }

         return l_result.ToArray();
      }

      /// <summary>
      /// Returns the state names of the definition snapshot fetched or created for the version.
      /// </summary>
      public String[] GetVersionStates(Guid a_versionId)
      {
         return GetStates(m_snapshotService.GetOrCreate(a_versionId));
      }

      /// <summary>
      /// Uses the instance's own snapshot when one exists; otherwise it resolves the version
      /// through the activation-request persister and uses that version's states.
      /// </summary>
      public String[] GetInstanceStates(Guid a_instanceId)
      {
         var l_snapshot = m_instanceInformation.GetWorkflowSnapshot(a_instanceId);

         if (l_snapshot == null)
         {
            var l_state = m_activationRequestPersister.GetVersion(a_instanceId);
            return GetVersionStates(l_state.Item1);
         }

         return GetStates(l_snapshot);
      }

      /// <summary>
      /// Counts as states the wait operations that are not end operations. When a_ignoreCheckPoints
      /// is true, auto operations are excluded as well, and the method returns whether any
      /// operation remains.
      /// </summary>
      public Boolean HasStates(Guid a_versionId, Boolean a_ignoreCheckPoints)
      {
         var l_states = m_snapshotService.GetOrCreate(a_versionId).Workflow.Operations.Values.OfType<IWaitOperation>().Where(o => !(o is IEndOperation));

         if (a_ignoreCheckPoints)
         {
            l_states = l_states.Where(o => !(o is IAutoOperation));
         }

         return l_states.Any();
      }

      #region Ancillary

      /// <summary>
      /// Applies the same filter as HasStates without excluding auto operations. Names come out in
      /// the enumeration order of the operations dictionary's values.
      /// </summary>
      private static String[] GetStates(WorkflowSnapshot a_snapshot)
      {
         return a_snapshot.Workflow.Operations.Values.OfType<IWaitOperation>().Where(o => !(o is IEndOperation)).Select(waitOperation => waitOperation.Name).ToArray();
      }

      /// <summary>
      /// Lazily yields the Guid at column INSTANCE_ID_COLUMN_INDEX of each row, in the Sm_dataQuery
      /// column layout.
      /// </summary>
      private IEnumerable<Guid> GetInstaceIds(DataTable a_dataTable)
      {
         foreach (DataRow l_row in a_dataTable.Rows)
         {
            yield return (Guid)l_row[INSTANCE_ID_COLUMN_INDEX];
         }
      }

      /// <summary>
      /// Columns of the driving activation request view are unboxed directly, and left-joined
      /// columns go through GetValueOrDefault. Direct unboxing needs the exact stored type.
      /// ROW_NUMBER arrives as a long, activation status as a byte, and the offline flag as an
      /// Int32 that is compared with 1.
      /// </summary>
      private WorkflowDataItem CreateWorkflowDataItem(DataRow a_row, Object a_rowNum)
      {
         return new WorkflowDataItem
                {
                   Row = !Equals(a_rowNum, DBNull.Value) ? ((long) a_rowNum) : 0, 
                   QueueId = (int)a_row[WorkflowActivationRequestTableDefinition.C_QUEUE_ID],
                   VersionId = (Guid)a_row[WorkflowActivationRequestTableDefinition.C_VERSION_ID],
                   VersionName = GetValueOrDefault<String>(a_row[WorkflowActivationRequestTableDefinition.C_VERSION_NAME]),
                   DataId = GetValueOrDefault<Int32?>(a_row[WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_ID]),
                   DataTableName = GetValueOrDefault<String>(a_row[WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_TABLE]),
                   ProcessStatus = (ExecutionStatus)GetValueOrDefault<Int32?>(a_row[WorkflowMonitorTableDefinition.C_STATUS]).GetValueOrDefault(),
                   ActivationStatus = (WorkflowActivationStatus)(byte)a_row[WorkflowActivationRequestTableDefinition.C_ACTIVATION_STATUS],
                   State = GetValueOrDefault<String>(a_row[WorkflowInstanceTableDefinition.C_CURRENT_STATE]),
                   Queued = (DateTime)a_row[WorkflowActivationRequestTableDefinition.C_DATE_ADDED],
                   Created = GetValueOrDefault<DateTime?>(a_row[WorkflowInstanceTableDefinition.C_INSTANCE_CREATED]),
                   StatusChanged = GetValueOrDefault<DateTime?>(a_row[WorkflowMonitorTableDefinition.C_STATUS_CHANGED]),
                   InstanceId = (Guid)a_row[WorkflowActivationRequestTableDefinition.C_INSTANCE_ID],
                   WorkerStamp = GetValueOrDefault<String>(a_row[WorkflowMonitorTableDefinition.C_WORKER_STAMP]),
                   WorkerLocked = GetValueOrDefault<DateTime?>(a_row[WorkflowMonitorTableDefinition.C_WORKER_LOCKED]),
                   WorkerOffline = ((Int32) a_row[WM_WORKER_OFFLINE] == 1),
                   Exception = GetValueOrDefault<String>(a_row[WorkflowMonitorTableDefinition.C_EXCEPTION]),
                   ExceptionOperation = GetValueOrDefault<String>(a_row[WorkflowMonitorTableDefinition.C_EXCEPTION_OPERATION]),
                   NextTimer = GetValueOrDefault<DateTime?>(a_row[WorkflowInstanceTableDefinition.C_NEXT_TIMER]),
                   FormId = GetValueOrDefault<Guid?>(a_row[WorkflowInstanceTableDefinition.C_FORM_ID])
                };
      }

      /// <summary>
      /// DBNull becomes default(T), which is null for reference and nullable types. Any other value
      /// is cast directly, so for value types the boxed type must match T exactly, or the cast
      /// throws InvalidCastException.
      /// </summary>
      private T GetValueOrDefault<T>(Object a_value)
      {
         return Equals(a_value, DBNull.Value) ? default(T) : (T)a_value;
      }

      /// <summary>
      /// Each criterion that is set adds one AND condition on a named parameter and adds that
      /// parameter to the caller's list. Range bounds get FROM or TO suffixes so that both ends of
      /// a column have distinct names. "1=1" lets every condition start with AND. For example, a
      /// filter with only QueueId set yields " WHERE 1=1 AND &lt;queue column&gt;=@&lt;queue
      /// column&gt;". With nothing set, an empty string is returned and no WHERE clause is added.
      /// </summary>
      private String BuildRestrict(WorkflowQueryFilter a_filter, IList<ADOParameter> a_parameters)
      {
         if (a_filter == null)
         {
            throw new ArgumentNullException("a_filter");
         }

         var l_cond = false;
         var l_sb = new System.Text.StringBuilder(" WHERE 1=1");

         if (a_filter.ActivationStatus.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}=@{0}", WorkflowActivationRequestTableDefinition.C_ACTIVATION_STATUS);
            a_parameters.Add(new ADOParameter("@" + WorkflowActivationRequestTableDefinition.C_ACTIVATION_STATUS, (byte)a_filter.ActivationStatus.Value, DbType.Byte));
         }
         if ( a_filter.ProcessStatus.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}=@{0}", WorkflowMonitorTableDefinition.C_STATUS);
            a_parameters.Add(new ADOParameter("@" + WorkflowMonitorTableDefinition.C_STATUS, (Int32) a_filter.ProcessStatus.Value, DbType.Int32));
         }
         if ( a_filter.InstanceId.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}=@{0}", WorkflowActivationRequestTableDefinition.C_INSTANCE_ID);
            a_parameters.Add(new ADOParameter("@" + WorkflowActivationRequestTableDefinition.C_INSTANCE_ID, a_filter.InstanceId.Value, DbType.Guid));
         }
         if (!String.IsNullOrEmpty(a_filter.WorkflowVersionName))
         {
            l_cond = true;
            // Text criteria match substrings. The value stays bound, but any % or _ inside it
            // still acts as a LIKE wildcard.
            l_sb.AppendFormat(" AND {0} LIKE '%'+@{0}+'%'", WorkflowActivationRequestTableDefinition.C_VERSION_NAME);
            a_parameters.Add(new ADOParameter("@" + WorkflowActivationRequestTableDefinition.C_VERSION_NAME, a_filter.WorkflowVersionName, DbType.AnsiString));
         }
         if (!String.IsNullOrEmpty(a_filter.State))
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0} LIKE '%'+@{0}+'%'", WorkflowInstanceTableDefinition.C_CURRENT_STATE);
            a_parameters.Add(new ADOParameter("@" + WorkflowInstanceTableDefinition.C_CURRENT_STATE, a_filter.State, DbType.AnsiString));
         }
         if ( a_filter.QueueId.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}=@{0}", WorkflowActivationRequestTableDefinition.C_QUEUE_ID);
            a_parameters.Add(new ADOParameter("@" + WorkflowActivationRequestTableDefinition.C_QUEUE_ID, a_filter.QueueId.Value, DbType.Int32));
         }
         if ( a_filter.WorkflowVersionId.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}=@{0}", WorkflowActivationRequestTableDefinition.C_VERSION_ID);
            a_parameters.Add(new ADOParameter("@" + WorkflowActivationRequestTableDefinition.C_VERSION_ID, a_filter.WorkflowVersionId.Value, DbType.Guid));
         }
         if (a_filter.DataElementVersionId.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}=@{0}", WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_VERSION_ID);
            a_parameters.Add(new ADOParameter("@" + WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_VERSION_ID, a_filter.DataElementVersionId.Value, DbType.Guid));
         }
         if (a_filter.DataElementId.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}=@{0}", WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_ID);
            a_parameters.Add(new ADOParameter("@" + WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_ID, a_filter.DataElementId.Value, DbType.Int32));
         }
         if ( a_filter.QueuedFrom.HasValue)
         {
            l_cond = true;
            // All date bounds are inclusive and are sent as DateTime2.
            l_sb.AppendFormat(" AND {0}>=@{0}FROM", WorkflowActivationRequestTableDefinition.C_DATE_ADDED);
            a_parameters.Add(new ADOParameter("@" + WorkflowActivationRequestTableDefinition.C_DATE_ADDED + "FROM", a_filter.QueuedFrom.Value, DbType.DateTime2));
         }
         if ( a_filter.QueuedTo.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}<=@{0}TO", WorkflowActivationRequestTableDefinition.C_DATE_ADDED);
            a_parameters.Add(new ADOParameter("@" + WorkflowActivationRequestTableDefinition.C_DATE_ADDED + "TO", a_filter.QueuedTo.Value, DbType.DateTime2));
         }
         if ( a_filter.CreatedFrom.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}>=@{0}FROM", WorkflowInstanceTableDefinition.C_INSTANCE_CREATED);
            a_parameters.Add(new ADOParameter("@" + WorkflowInstanceTableDefinition.C_INSTANCE_CREATED + "FROM", a_filter.CreatedFrom.Value, DbType.DateTime2));
         }
         if (a_filter.CreatedTo.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}<=@{0}TO", WorkflowInstanceTableDefinition.C_INSTANCE_CREATED);
            a_parameters.Add(new ADOParameter("@" + WorkflowInstanceTableDefinition.C_INSTANCE_CREATED + "TO", a_filter.CreatedTo.Value, DbType.DateTime2));
         }
         if ( a_filter.StatusChangedFrom.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}>=@{0}FROM", WorkflowMonitorTableDefinition.C_STATUS_CHANGED);
            a_parameters.Add(new ADOParameter("@" + WorkflowMonitorTableDefinition.C_STATUS_CHANGED + "FROM", a_filter.StatusChangedFrom.Value, DbType.DateTime2));
         }
         if ( a_filter.StatusChangedTo.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}<=@{0}TO", WorkflowMonitorTableDefinition.C_STATUS_CHANGED);
            a_parameters.Add(new ADOParameter("@" + WorkflowMonitorTableDefinition.C_STATUS_CHANGED + "TO", a_filter.StatusChangedTo.Value, DbType.DateTime2));
         }
         
         if (!String.IsNullOrEmpty(a_filter.DataElementTableName))
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0} LIKE '%'+@{0}+'%'", WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_TABLE);
            a_parameters.Add(new ADOParameter("@" + WorkflowInstanceTableDefinition.C_PRIMARY_DATA_ELEMENT_TABLE, a_filter.DataElementTableName, DbType.AnsiString));
         }

         if (!String.IsNullOrEmpty(a_filter.WorkerStamp))
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0} LIKE '%'+@{0}+'%'", WorkflowMonitorTableDefinition.C_WORKER_STAMP);
            // Worker stamp is bound as a Unicode String, whereas the other text filters use
            // AnsiString.
            a_parameters.Add(new ADOParameter("@" + WorkflowMonitorTableDefinition.C_WORKER_STAMP, a_filter.WorkerStamp, DbType.String));
         }

         if (a_filter.WorkerLockedFrom.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}>=@{0}FROM", WorkflowMonitorTableDefinition.C_WORKER_LOCKED);
            a_parameters.Add(new ADOParameter("@" + WorkflowMonitorTableDefinition.C_WORKER_LOCKED + "FROM", a_filter.WorkerLockedFrom.Value, DbType.DateTime2));
         }

         if (a_filter.WorkerLockedTo.HasValue)
         {
            l_cond = true;
            l_sb.AppendFormat(" AND {0}<=@{0}TO", WorkflowMonitorTableDefinition.C_WORKER_LOCKED);
            a_parameters.Add(new ADOParameter("@" + WorkflowMonitorTableDefinition.C_WORKER_LOCKED + "TO", a_filter.WorkerLockedTo.Value, DbType.DateTime2));
         }

         // Returning an empty string instead of the bare " WHERE 1=1" leaves the query text
         // unchanged when no filter applies.
         if (!l_cond)
         {
            return String.Empty;
         }

         return l_sb.ToString();
      }

      /// <summary>
      /// SplitFlags breaks a combined ExecutionStatus into its individual flags, and each becomes
      /// an integer in the IN list. For example, a value combining flags 2 and 8 gives the list
      /// "2,8".
      /// </summary>
      private Boolean ExecuteCountQueryAndCheck(String a_query, Guid[] a_instanceIds, ExecutionStatus a_status)
      {
         return ExecuteCountQueryAndCheck(a_query, a_instanceIds, a_status.SplitFlags().Cast<Int32>().ToArray());
      }

      private Boolean ExecuteCountQueryAndCheck(String a_query, Guid[] a_instanceIds, WorkflowActivationStatus a_status)
      {
         // Casts through Byte and then Int32 so the single activation status becomes the one
         // element of the IN list.
         return ExecuteCountQueryAndCheck(a_query, a_instanceIds, (Int32)(Byte) a_status);
      }

      private Boolean ExecuteCountQueryAndCheck(String a_query, Guid[] a_instanceIds, params Int32[] a_status)
      {
         try
         {
            // Statuses are joined with commas. Guids are formatted by their default string form
            // and joined with "','", which fits the quotes already in the query text.
            var l_query = String.Format(a_query, String.Join(",", a_status), String.Join("','", a_instanceIds));
            // Compares the count of matching rows with the number of ids passed, so every id must
            // match for the result to be true.
            return ProcessMonitorContext.ExecuteScalar<Int32>(l_query) == a_instanceIds.Length;
         }
         catch (Exception e)
         {
            throw new WorkflowProcessMonitorRuntimeException(WorkflowServices.BladPodczasSprawdzaniaListyProcesow, e);
         }
      }

      /// <summary>
      /// Tracking ids are collected in a list parallel to the executions, so index i of each list
      /// refers to the same row. Type ids are filled in afterwards from tracking events. An
      /// execution whose tracking event lacks a "TypeId" entry keeps its TypeId unset.
      /// </summary>
      public DetailsDataItem.Execution[] GetExecutions(Guid a_instanceId, DateTime? a_dateFrom, DateTime? a_dateTo)
      {
         var l_parameters = new[]
                         {
            new ADOParameter("@" + WorkflowExecutionsTableDefinition.C_INSTANCE_ID, a_instanceId, DbType.Guid),
            new ADOParameter("@" + WorkflowExecutionsTableDefinition.C_DATE_BEGIN, a_dateFrom ?? (Object)DBNull.Value, DbType.DateTime2),
            new ADOParameter("@" + WorkflowExecutionsTableDefinition.C_DATE_END, a_dateTo ?? (Object)DBNull.Value, DbType.DateTime2)
         };

         var l_executionList = new List<DetailsDataItem.Execution>();
         var l_trackingIdList = new List<Int64>();

         using (var l_reader = ProcessMonitorContext.ExecuteReader(Sm_executionsQuery, l_parameters))
         {
            while (l_reader.Read())
            {
               var l_execution = new DetailsDataItem.Execution
                                 {
                                    No = l_reader.GetInt32(l_reader.GetOrdinal(WorkflowExecutionsTableDefinition.C_EXECUTION)),
                                    StatusBegin = (ExecutionStatus)l_reader.GetInt32(l_reader.GetOrdinal(WorkflowExecutionsTableDefinition.C_STATUS_BEGIN)),
                                    StatusEnd = (ExecutionStatus?)l_reader.GetInt32(WorkflowExecutionsTableDefinition.C_STATUS_END),
                                    DateBegin = l_reader.GetDateTime(l_reader.GetOrdinal(WorkflowExecutionsTableDefinition.C_DATE_BEGIN)),
                                    DateEnd = l_reader.GetDateTime(WorkflowExecutionsTableDefinition.C_DATE_END)
                                 };

               l_executionList.Add(l_execution);

               var l_trackingId = l_reader.GetInt64(l_reader.GetOrdinal(WE_TYPE_TRACKING_ID));

               l_trackingIdList.Add(l_trackingId);
            }
         }

         var l_executions = l_executionList.ToArray();

         // The tracking service is called only when at least one execution was read.
         if (l_trackingIdList.Count > 0)
         {
            var l_trackingService = m_servicesConfiguration.TrackingService(null, a_instanceId);

            // Distinct ids are requested because several executions can share the same earlier
            // tracking event.
            var l_trackingEvents = l_trackingService.ReadEventsData(l_trackingIdList.Distinct().ToArray());

            foreach (var l_trackingEvent in l_trackingEvents)
            {
               Object l_typeIdObj = null;

               // A null Info dictionary falls through ?? to false, and the event is skipped.
               if (l_trackingEvent.Info?.TryGetValue("TypeId", out l_typeIdObj) ?? false)
               {
                  // Every execution whose tracking id matches the event gets its type, not just
                  // the first one.
                  for (var i = 0; i < l_trackingIdList.Count; ++i)
                  {
                     if (l_trackingEvent.Id == l_trackingIdList[i])
                     {
                        // The stored value is converted to its string form and parsed as a Guid.
                        l_executions[i].TypeId = new Guid(l_typeIdObj.ToString());
                     }
                  }
               }
            }
         }

         return l_executions;
      }
      #endregion
   }
}
