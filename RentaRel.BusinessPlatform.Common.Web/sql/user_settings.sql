-- RentaRel.BusinessPlatform.Common.Web: per-user UI settings (UserSettings), one JSON value per user and element.
-- PostgreSQL. Idempotent: safe to run again on an existing database. UserSettings itself speaks T-SQL (MERGE ... WITH
-- (HOLDLOCK)) through SqlClient parameters, so it runs on SQL Server only.
CREATE TABLE IF NOT EXISTS USER_SETTINGS (
    US_USER_ID     VARCHAR(255)  NOT NULL,
    US_ELEMENT_ID  VARCHAR(255)  NOT NULL,
    US_JSON_DATA   TEXT          NULL,
    PRIMARY KEY (US_USER_ID, US_ELEMENT_ID)
);
