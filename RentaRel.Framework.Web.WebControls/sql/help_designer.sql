-- RentaRel.Framework.Web.WebControls: help texts of page controls (HelpDesignerMsSqlDataProvider), one row per
-- page address and control id. PostgreSQL. Idempotent: safe to run again on an existing database.
CREATE TABLE IF NOT EXISTS HELP_DESIGNER (
    HD_PAGE_URL    VARCHAR(1000) NOT NULL,
    HD_CONTROL_ID  VARCHAR(255)  NOT NULL,
    HD_TEXT        TEXT,
    HD_URL         VARCHAR(1000),
    HD_TYPE        INTEGER       NOT NULL,
    PRIMARY KEY (HD_PAGE_URL, HD_CONTROL_ID)
);
