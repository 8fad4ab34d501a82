-- RentaRel.Framework: tables read and written through ADO.NET (DbProviderFactories).
-- PostgreSQL. Idempotent: safe to run again on an existing database.

-- Central key/value configuration store, read by ConfigReplacer (connection string VSFE.CONFIG_DB).
-- A row with CK_NODE_NAME applies only to that node (the name may be a pattern); without one it applies to all.
CREATE TABLE IF NOT EXISTS CONFIG_KEYS (
    CK_KEY          VARCHAR(255)  NOT NULL,
    CK_VALUE        TEXT          NULL,
    CK_DESCRIPTION  VARCHAR(1000) NULL,
    CK_SENSITIVE    BOOLEAN       NULL,
    CK_NODE_NAME    VARCHAR(255)  NULL
);

-- Node registry: one row per node (heartbeat, status, remote command input), written by DbEnvNodeRegistry
-- (connection string VSFE.NODES_DB, else VSFE.CONFIG_DB).
CREATE TABLE IF NOT EXISTS NODES (
    N_NAME           VARCHAR(255)  NOT NULL PRIMARY KEY,
    N_STATUS         VARCHAR(255)  NULL,
    N_STATUS_DT      TIMESTAMP     NULL,
    N_IP             VARCHAR(255)  NULL,
    N_HOSTNAME       VARCHAR(255)  NULL,
    N_PID            VARCHAR(50)   NULL,
    N_START_DT       TIMESTAMP     NULL,
    N_PASSIVE_URI    VARCHAR(1000) NULL,
    N_DIR_PATH       VARCHAR(1000) NULL,
    N_COMMENT        VARCHAR(4000) NULL,
    N_COMMAND_INPUT  VARCHAR(4000) NULL
);
