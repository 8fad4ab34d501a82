-- Workflow module (RentaRel.BusinessPlatform.Workflow.Services, RentaRel.BusinessPlatform.Workflow.Host): the tables, views and
-- procedures its code uses, in PostgreSQL's dialect. Loaded into the business database (CONNECT_STRING).
-- The instance, monitor and tracking tables are written by the workflow state machine stand-in
-- (stubs/RentaRel.WorkflowStateMachine); the activation request, worker task and component tables by the services' own SQL,
-- of which the statements written for SQL Server (MERGE, WITH (ROWLOCK), IF EXISTS ... ELSE, INSERT without INTO,
-- SYSUTCDATETIME) do not run here.

CREATE SCHEMA IF NOT EXISTS dbo;

-- An instance: the state it is at, its serialized variables and the variables kept in columns of their own.
CREATE TABLE IF NOT EXISTS WORKFLOW_INSTANCE (
  WI_INSTANCE_ID uuid PRIMARY KEY,
  WI_TYPE_ID uuid NULL,                                  -- the definition snapshot it runs (WDS_ID)
  WI_CURRENT_STATE varchar(400) NULL,
  WI_CURRENT_DATA text NULL,
  WI_INSTANCE_CREATED timestamp NOT NULL,
  WI_STATE_CHANGED timestamp NOT NULL,
  WI_PRIMARY_DATA_ELEMENT_TABLE varchar(128) NULL,
  WI_PRIMARY_DATA_ELEMENT_ID int NULL,
  WI_PRIMARY_DATA_ELEMENT_VERSION_ID uuid NULL,
  WI_USER_ID varchar(256) NULL,
  WI_FORM_ID uuid NULL,
  WI_NEXT_TIMER timestamp NULL
);

-- An instance's status (ExecutionStatus), the stamp of its last step (the ticket) and its last error.
CREATE TABLE IF NOT EXISTS WORKFLOW_MONITOR (
  WM_INSTANCE_ID uuid PRIMARY KEY REFERENCES WORKFLOW_INSTANCE (WI_INSTANCE_ID) ON DELETE CASCADE,
  WM_STATUS int NOT NULL,
  WM_STATUS_CHANGED timestamp NOT NULL,
  WM_WORKER_STAMP varchar(256) NULL,
  WM_WORKER_LOCKED timestamp NULL,
  WM_EXCEPTION text NULL,
  WM_EXCEPTION_OPERATION varchar(400) NULL
);

-- The steps of instances, with their data (compressed by the tracking service).
CREATE TABLE IF NOT EXISTS WORKFLOW_TRACKING (
  WT_TRACKING_ID bigserial PRIMARY KEY,
  WT_INSTANCE_ID uuid NOT NULL,
  WT_EXECUTION int NOT NULL,
  WT_OPERATION varchar(400) NULL,
  WT_STATUS int NOT NULL,
  WT_DATE timestamp NOT NULL,
  WT_DATA bytea NULL
);
CREATE INDEX IF NOT EXISTS IX_WORKFLOW_TRACKING_INSTANCE ON WORKFLOW_TRACKING (WT_INSTANCE_ID, WT_TRACKING_ID);

-- The runs of instances, from one tracking step to another (read by the process monitor).
CREATE TABLE IF NOT EXISTS WORKFLOW_EXECUTIONS (
  WE_INSTANCE_ID uuid NOT NULL,
  WE_EXECUTION int NOT NULL,
  WE_TRACKING_ID bigint NULL,
  WE_DATE_BEGIN timestamp NOT NULL,
  WE_DATE_END timestamp NULL,
  WE_STATUS_BEGIN int NOT NULL,
  WE_STATUS_END int NULL,
  PRIMARY KEY (WE_INSTANCE_ID, WE_EXECUTION)
);

-- The definitions instances run, one row per merged definition content of a version.
CREATE TABLE IF NOT EXISTS WORKFLOW_DEFINITION_SNAPSHOT (
  WDS_ID uuid PRIMARY KEY,
  WDS_VERSION_ID uuid NOT NULL,
  WDS_DEFINITION text NOT NULL,
  WDS_CREATED timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc')
);

-- Requests to start instances (status 0 pending, 8 started, 16 failed).
CREATE TABLE IF NOT EXISTS WORKFLOW_ACTIVATION_REQUEST (
  WAR_QUEUE_ID bigserial PRIMARY KEY,
  WAR_INSTANCE_ID uuid NOT NULL UNIQUE,
  WAR_VERSION_ID uuid NOT NULL,
  WAR_VERSION_NAME varchar(400) NULL,
  WAR_FIXED_WORKER varchar(256) NULL,
  WAR_OWNER_ID uuid NULL,
  WAR_DATA text NULL,
  WAR_ACTIVATION_STATUS smallint NOT NULL DEFAULT 0,
  WAR_INVOKE_TYPE smallint NOT NULL,
  WAR_EXCEPTION text NULL,
  WAR_DATE_ADDED timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc'),
  WAR_PARENT_INSTANCE_ID uuid NULL,
  WAR_PARENT_OPERATION varchar(400) NULL
);

-- Tasks handed to workers through the services host (status 0 new, 1 executing, 2 completed, 3 locked, 4 error).
CREATE TABLE IF NOT EXISTS WORKFLOW_WORKER_TASK (
  WWT_ID serial PRIMARY KEY,
  WWT_DATE_ADDED timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc'),
  WWT_OBJECT text NULL,
  WWT_CLIENT_ADDRESS varchar(256) NULL,
  WWT_PRIORITY int NOT NULL,
  WWT_USER_ID varchar(256) NULL,
  WWT_STATUS int NOT NULL DEFAULT 0,
  WWT_OWNER_ID varchar(256) NULL,
  WWT_OWNED_UNTIL timestamp NULL,
  WWT_WORKFLOW_INSTANCE_ID uuid NULL,
  WWT_ASYNC boolean NOT NULL DEFAULT false,
  WWT_TYPE int NOT NULL DEFAULT 0
);

-- The live components of the load-balanced network (a row counts while WC_TIMESTAMP is ahead).
CREATE TABLE IF NOT EXISTS WORKFLOW_COMPONENT (
  WC_ID serial PRIMARY KEY,
  WC_NAME varchar(256) NOT NULL UNIQUE,
  WC_OWNER_ID uuid NULL,
  WC_ADDRESS varchar(256) NULL,
  WC_TIMESTAMP timestamp NOT NULL,
  WC_COMPONENT_TYPE int NOT NULL
);

CREATE OR REPLACE VIEW vwWorkflowInstance AS SELECT * FROM WORKFLOW_INSTANCE;
CREATE OR REPLACE VIEW vwWorkflowMonitor AS SELECT * FROM WORKFLOW_MONITOR;
CREATE OR REPLACE VIEW vwWorkflowActivationRequest AS SELECT * FROM WORKFLOW_ACTIVATION_REQUEST;
CREATE OR REPLACE VIEW vwWorkflowDefinitionSnapshot AS SELECT * FROM WORKFLOW_DEFINITION_SNAPSHOT;

-- Stores a snapshot; a version whose definition is stored already gives back that snapshot's id.
CREATE OR REPLACE FUNCTION dbo.InsertWorkflowSnapshot(INOUT "Id" uuid, "VersionId" uuid, "WorkflowDefinition" text)
AS $$
DECLARE
  existing uuid;
BEGIN
  SELECT WDS_ID INTO existing FROM WORKFLOW_DEFINITION_SNAPSHOT
   WHERE WDS_VERSION_ID = "VersionId" AND WDS_DEFINITION = "WorkflowDefinition" LIMIT 1;
  IF existing IS NOT NULL THEN
    "Id" := existing;
  ELSE
    INSERT INTO WORKFLOW_DEFINITION_SNAPSHOT (WDS_ID, WDS_VERSION_ID, WDS_DEFINITION) VALUES ("Id", "VersionId", "WorkflowDefinition");
  END IF;
END
$$ LANGUAGE plpgsql;

-- The steps of an instance with the run each belongs to (last column), of one run or of all, after a tracking id
-- already read and within dates, in order (the tracking monitor's execution events).
CREATE OR REPLACE FUNCTION GetWorkflowExecutionEvents("WorkflowInstanceId" uuid, "ExecutionIndex" bigint, "TrackingIdFrom" bigint, "DateFrom" timestamp, "DateTo" timestamp)
RETURNS TABLE (WT_TRACKING_ID bigint, WT_OPERATION varchar, WT_STATUS int, WT_DATE timestamp, WT_DATA bytea, WT_EXECUTION int)
AS $$
  SELECT t.WT_TRACKING_ID, t.WT_OPERATION, t.WT_STATUS, t.WT_DATE, t.WT_DATA, t.WT_EXECUTION FROM WORKFLOW_TRACKING t
   WHERE t.WT_INSTANCE_ID = "WorkflowInstanceId"
     AND ("ExecutionIndex" IS NULL OR t.WT_EXECUTION = "ExecutionIndex")
     AND ("TrackingIdFrom" IS NULL OR t.WT_TRACKING_ID > "TrackingIdFrom")
     AND ("DateFrom" IS NULL OR t.WT_DATE >= "DateFrom")
     AND ("DateTo" IS NULL OR t.WT_DATE <= "DateTo")
   ORDER BY t.WT_TRACKING_ID
$$ LANGUAGE sql STABLE;

-- The operators' operations on instances (the services' Operations/Handlers). Statuses are ExecutionStatus values: 1 waiting,
-- 2 stepping, 4 forked, 16 completed, 32 error, 64 exception, 128 ended by hand.

-- Ends an instance that waits or runs (0); 2 when there is no such instance, nothing when it is past stopping.
CREATE OR REPLACE FUNCTION StopWorkflowInstance("WorkflowInstanceId" uuid) RETURNS int AS $$
  WITH found AS (SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID = "WorkflowInstanceId"),
       stopped AS (UPDATE WORKFLOW_MONITOR SET WM_STATUS = 128, WM_STATUS_CHANGED = now() AT TIME ZONE 'utc'
                    WHERE WM_INSTANCE_ID = "WorkflowInstanceId" AND WM_STATUS IN (1, 2, 4) RETURNING 0)
  SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM found) THEN 2 ELSE (SELECT 0 FROM stopped) END
$$ LANGUAGE sql;

-- Aborts an instance: one that waits or has failed is ended at once (0x200); a running one is ended and its worker
-- told to abort it (0x20); nothing otherwise.
CREATE OR REPLACE FUNCTION AbortWorkflowInstance("WorkflowInstanceId" uuid) RETURNS int AS $$
  WITH before AS (SELECT WM_STATUS FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID = "WorkflowInstanceId" AND WM_STATUS IN (1, 2, 4, 32, 64)),
       aborted AS (UPDATE WORKFLOW_MONITOR SET WM_STATUS = 128, WM_STATUS_CHANGED = now() AT TIME ZONE 'utc'
                    WHERE WM_INSTANCE_ID = "WorkflowInstanceId" AND WM_STATUS IN (1, 2, 4, 32, 64) RETURNING 1)
  SELECT CASE WHEN (SELECT WM_STATUS FROM before) IN (2, 4) THEN 32 WHEN EXISTS (SELECT 1 FROM aborted) THEN 512 END
$$ LANGUAGE sql;

-- Removes an instance that is not running, with its steps, runs, activation request and tasks; the number of
-- instances removed.
CREATE OR REPLACE FUNCTION DestroyWorkflowInstance("WorkflowInstanceId" uuid) RETURNS int AS $$
DECLARE
  removed int;
BEGIN
  DELETE FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID = "WorkflowInstanceId"
     AND NOT EXISTS (SELECT 1 FROM WORKFLOW_MONITOR WHERE WM_INSTANCE_ID = "WorkflowInstanceId" AND WM_STATUS IN (2, 4));
  GET DIAGNOSTICS removed = ROW_COUNT;
  IF removed > 0 THEN
    DELETE FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID = "WorkflowInstanceId";
    DELETE FROM WORKFLOW_EXECUTIONS WHERE WE_INSTANCE_ID = "WorkflowInstanceId";
    DELETE FROM WORKFLOW_ACTIVATION_REQUEST WHERE WAR_INSTANCE_ID = "WorkflowInstanceId";
    DELETE FROM WORKFLOW_WORKER_TASK WHERE WWT_WORKFLOW_INSTANCE_ID = "WorkflowInstanceId";
  END IF;
  RETURN removed;
END
$$ LANGUAGE plpgsql;

-- Sets an instance that has ended (completed, failed or ended by hand) back to its start with the given data, waiting
-- for its worker to run it again (1); nothing otherwise.
CREATE OR REPLACE FUNCTION RestartWorkflowInstance("WorkflowInstanceId" uuid, "Data" text) RETURNS int AS $$
  WITH restarted AS (UPDATE WORKFLOW_MONITOR SET WM_STATUS = 1, WM_STATUS_CHANGED = now() AT TIME ZONE 'utc', WM_EXCEPTION = NULL, WM_EXCEPTION_OPERATION = NULL
                      WHERE WM_INSTANCE_ID = "WorkflowInstanceId" AND WM_STATUS IN (16, 32, 64, 128) RETURNING WM_INSTANCE_ID),
       data AS (UPDATE WORKFLOW_INSTANCE SET WI_CURRENT_DATA = "Data", WI_STATE_CHANGED = now() AT TIME ZONE 'utc'
                 WHERE WI_INSTANCE_ID IN (SELECT WM_INSTANCE_ID FROM restarted) RETURNING 1)
  SELECT (SELECT 1 FROM data)
$$ LANGUAGE sql;

-- Moves an instance to another definition snapshot; the new snapshot's id, or nothing when it runs that one already.
CREATE OR REPLACE FUNCTION UpdateWorkflowInstance("WorkflowInstanceId" uuid, "TypeId" uuid) RETURNS uuid AS $$
  UPDATE WORKFLOW_INSTANCE SET WI_TYPE_ID = "TypeId"
   WHERE WI_INSTANCE_ID = "WorkflowInstanceId" AND WI_TYPE_ID IS DISTINCT FROM "TypeId" RETURNING WI_TYPE_ID
$$ LANGUAGE sql;

-- Resumes an instance ended by hand: one with a state waits there again (1, with the state and the stamp of its last
-- worker), one that never reached a state goes back to its start (0); 2 when there is no such instance.
CREATE OR REPLACE FUNCTION ResumeWorkflowInstance("WorkflowInstanceId" uuid, OUT "Result" int, OUT "State" varchar, OUT "WorkerStamp" varchar) AS $$
BEGIN
  SELECT CASE WHEN i.WI_CURRENT_STATE IS NULL THEN 0 ELSE 1 END, i.WI_CURRENT_STATE, m.WM_WORKER_STAMP INTO "Result", "State", "WorkerStamp"
    FROM WORKFLOW_INSTANCE i JOIN WORKFLOW_MONITOR m ON m.WM_INSTANCE_ID = i.WI_INSTANCE_ID
   WHERE i.WI_INSTANCE_ID = "WorkflowInstanceId" AND m.WM_STATUS = 128;
  IF NOT FOUND THEN
    "Result" := CASE WHEN EXISTS (SELECT 1 FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID = "WorkflowInstanceId") THEN NULL ELSE 2 END;
    RETURN;
  END IF;
  UPDATE WORKFLOW_MONITOR SET WM_STATUS = 1, WM_STATUS_CHANGED = now() AT TIME ZONE 'utc' WHERE WM_INSTANCE_ID = "WorkflowInstanceId";
END
$$ LANGUAGE plpgsql;
