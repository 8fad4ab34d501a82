/*
 * Stores and reads workflow worker tasks in the WORKFLOW_WORKER_TASK table through the data
 * context named WORKFLOW_TASKS. SaveTask inserts a task with a stored procedure and either gives
 * the new row id to the message or passes out the active task id from the procedure instead.
 * UpdateClient and UpdateStatus then change the client address, async flag and status of that row
 * by its id. GetTasks reads back the pending rows, optionally only for one client. Task payloads
 * are stored as XML made by the default serializer set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.Framework.Serialization;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.WorkflowStateMachine.Impl.Database;
using RentaRel.WorkflowStateMachine.Impl.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
    internal class TaskPersister : ITaskPersister
    {
        private const string InsertWorkflowWorkerTask = "InsertWorkflowWorkerTask";
        /// <summary>
        /// Writes the payload XML on one line, without an XML declaration.
        /// </summary>
        private static readonly XmlWriterSettings Sm_writterSettings = new XmlWriterSettings {Indent = false, OmitXmlDeclaration = true};
        private static readonly string Sm_taskExists = "IF EXISTS (SELECT WWT_ID FROM WORKFLOW_WORKER_TASK WHERE WWT_WORKFLOW_INSTANCE_ID = @WWT_WORKFLOW_INSTANCE_ID) SELECT 1 ELSE SELECT 0";
        /// <summary>
        /// Selects only rows with status 0, optionally filtered by a client address prefix, with
        /// the highest priority first.
        /// </summary>
        private static readonly string Sm_getTasks =
            "SELECT WWT_CLIENT_ADDRESS,WWT_ID,WWT_ID,WWT_OBJECT,WWT_PRIORITY,WWT_USER_ID,WWT_WORKFLOW_INSTANCE_ID,WWT_ASYNC,WWT_TYPE FROM WORKFLOW_WORKER_TASK" +
            " WHERE WWT_STATUS=0 AND (@WWT_CLIENT_ADDRESS IS NULL OR WWT_CLIENT_ADDRESS LIKE @WWT_CLIENT_ADDRESS)" +
            " ORDER BY WWT_PRIORITY DESC";
        private static readonly string Sm_updateTask =
             "UPDATE WORKFLOW_WORKER_TASK WITH (ROWLOCK) SET WWT_CLIENT_ADDRESS=@WWT_CLIENT_ADDRESS,WWT_ASYNC=@WWT_ASYNC WHERE WWT_ID=@WWT_ID";
        private static readonly string Sm_updateStatus =
             "UPDATE WORKFLOW_WORKER_TASK WITH (ROWLOCK) SET WWT_STATUS=@WWT_STATUS WHERE WWT_ID=@WWT_ID";
        
        private IDataContext GetPersisterDataContext()
        {
            return DataContext.Current("WORKFLOW_TASKS");
        }


        public bool SaveTask(TaskMessage a_message, out int a_activeTask)
        {
            a_activeTask = -1;
            
            var dataContext = GetPersisterDataContext();

            var updateCommand = dataContext.GetCommand();

            updateCommand.CommandText = InsertWorkflowWorkerTask;
            updateCommand.CommandType = CommandType.StoredProcedure;

            var outStatusParameter = updateCommand.CreateParameter();

            outStatusParameter.ParameterName = "@Id";
            outStatusParameter.DbType = DbType.Int32;
            outStatusParameter.Direction = ParameterDirection.Output;
            updateCommand.Parameters.Add(outStatusParameter);

            var outActiveTaskParameter = updateCommand.CreateParameter();

            outActiveTaskParameter.ParameterName = "@ActiveTask";
            outActiveTaskParameter.DbType = DbType.Int32;
            outActiveTaskParameter.Direction = ParameterDirection.Output;
            updateCommand.Parameters.Add(outActiveTaskParameter);

            // Priority, status and type are stored as their integer values, and the payload object
            // is stored as an XML string.
            ADOParameter[] parameters =
            {
                new ADOParameter("@Object", XmlSerializerExtensions.Serialize(XmlSerializers.Default, a_message.Object, Sm_writterSettings), DbType.String),
                new ADOParameter("@UserId", a_message.UserId, DbType.AnsiString),
                new ADOParameter("@Priority", (int) a_message.Priority, DbType.Int32),
                new ADOParameter("@Status", (int) a_message.TaskStatus, DbType.Int32),
                new ADOParameter("@WorkflowInstanceId", a_message.WorkflowInstanceId, DbType.Guid),
                new ADOParameter("@Type", (int) a_message.TaskType, DbType.Int32)
            };

            dataContext.ExecuteNonQuery(updateCommand, parameters);

            int result;
            // A database NULL comes back as DBNull, whose ToString is empty, so TryParse fails and
            // the next branch runs. For example, @Id NULL with @ActiveTask 42 returns false and
            // sets a_activeTask to 42.
            if (outStatusParameter.Value != null && int.TryParse(outStatusParameter.Value.ToString(), out result))
            {
                a_message.Id = result;

                return true;
            }

            if (outActiveTaskParameter.Value != null && int.TryParse(outActiveTaskParameter.Value.ToString(), out result))
            {
                a_activeTask = result;
            }

            return false;
        }

        /// <summary>
        /// Rewrites the client address and async flag of the row whose WWT_ID equals a_message.Id.
        /// When no row matches, nothing changes.
        /// </summary>
        public void UpdateClient(TaskMessage a_message)
        {
            ADOParameter[] parameters =
            {
                new ADOParameter("@WWT_CLIENT_ADDRESS", a_message.ClientAddress, DbType.String),
                new ADOParameter("@WWT_ASYNC", a_message.Async, DbType.Boolean),
                new ADOParameter("@WWT_ID", a_message.Id, DbType.Int32)
            };
            GetPersisterDataContext().ExecuteNonQuery(Sm_updateTask, parameters);
        }
        
        public bool TaskExists(Guid a_workflowInstanceId)
        {
            ADOParameter[] parameters =
            {
                new ADOParameter("@WWT_WORKFLOW_INSTANCE_ID", a_workflowInstanceId, DbType.Guid)
            };
            // The query yields 1 when at least one task row exists for the instance, whatever its
            // status, and 0 otherwise.
            var retValue = GetPersisterDataContext().ExecuteScalar<int>(Sm_taskExists, parameters);

            return retValue == 1;
        }

        public void UpdateStatus(TaskMessage a_message)
        {
            ADOParameter[] parameters =
            {
                new ADOParameter("@WWT_STATUS", a_message.TaskStatus, DbType.Int32),
                new ADOParameter("@WWT_ID", a_message.Id, DbType.Int32)
            };
            GetPersisterDataContext().ExecuteNonQuery(Sm_updateStatus, parameters);
        }

        /// <summary>
        /// This is an iterator method, so the query runs only when enumeration starts. The reader
        /// stays open until enumeration finishes or the enumerator is disposed.
        /// </summary>
        public IEnumerable<TaskMessage> GetTasks(string a_clientAddress = null)
        {
            // A null or empty address becomes DBNull and matches every pending row. Otherwise a
            // trailing % makes a prefix match, so "abc" matches both "abc" and "abc17". Any % or _
            // inside the address also acts as a LIKE wildcard.
            ADOParameter[] parameters =
            {
               new ADOParameter("@WWT_CLIENT_ADDRESS", string.IsNullOrEmpty(a_clientAddress) ? DBNull.Value : (object) (a_clientAddress + "%"), DbType.String) 
            };

            using (var reader = GetPersisterDataContext().ExecuteReader(Sm_getTasks, parameters))
            {
                while (reader.Read())
                {
                    // Every returned task is marked New. A NULL instance id becomes Guid.Empty,
                    // and a NULL async flag becomes false.
                    yield return new TaskMessage
                    {
                        Id = (int) reader["WWT_ID"],
                        Object = XmlSerializerExtensions.Deserialize<object>(XmlSerializers.Default, (string) reader["WWT_OBJECT"]),
                        Priority = (Workflow.Activation.Priority) reader["WWT_PRIORITY"],
                        TaskStatus = TaskStatus.New,
                        UserId = reader.GetString("WWT_USER_ID"),
                        ClientAddress = reader.GetString("WWT_CLIENT_ADDRESS"),
                        WorkflowInstanceId = reader.GetGuid("WWT_WORKFLOW_INSTANCE_ID") ?? Guid.Empty,
                        Async = reader.GetBoolean("WWT_ASYNC") ?? false,
                        TaskType = (TaskType) reader["WWT_TYPE"]
                    };
                }
            }
        }
    }
}
