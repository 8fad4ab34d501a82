-- RentaRel.Framework.Web: saved state of the control navigator's steps (DatabaseStateManager), one row per
-- user session, page address and step key. PostgreSQL. Idempotent: safe to run again on an existing database.
CREATE TABLE IF NOT EXISTS NAVIGATION_STATE (
    NS_USER_ID     VARCHAR(100)  NOT NULL,
    NS_URL         VARCHAR(1000) NOT NULL,
    NS_KEY         VARCHAR(255)  NOT NULL,
    NS_STATE       TEXT          NOT NULL,
    NS_SAVED       TIMESTAMP     NOT NULL,
    PRIMARY KEY (NS_USER_ID, NS_URL, NS_KEY)
);
