-- The identity provider site's (011) first administrator: the application "VIP" (the admin pages are its relying
-- application, see RentaRel.Identity.Provider.WebUI/Web.config certForAppSettings), the VIP editor roles, and the account "admin" with the
-- password "Vip-admin-1" (salted SHA-256 as PasswordAuthentication stores it) holding them through its primary
-- profile. PostgreSQL. Runs after vip.sql; idempotent: safe to run again.
INSERT INTO RoleModuleApplication (APP_NAME, APP_DESCRIPTION, APP_ACTIVE, APP_PUBLISHED, APP_CREATED)
SELECT 'VIP', 'VIP identity provider administration', true, true, now()
WHERE NOT EXISTS (SELECT 1 FROM RoleModuleApplication WHERE APP_NAME = 'VIP');

INSERT INTO RoleModuleRole (ROL_NAME, ROL_SYMBOL, ROL_DESCRIPTION, ROL_IS_ACTIVE, ROL_TYPE, ROL_CREATED)
SELECT r.symbol, r.symbol, r.description, true, 'R', now()
FROM (VALUES ('VIP_USER_EDT', 'Edits accounts, applications, roles and profiles'),
             ('VIP_HUNT_EDT', 'Edits the unit hierarchies'),
             ('VIP_HPER_EDT', 'Edits the person hierarchies'),
             ('VIP_ATTR_EDT', 'Edits the attribute definitions')) AS r (symbol, description)
WHERE NOT EXISTS (SELECT 1 FROM RoleModuleRole WHERE ROL_SYMBOL = r.symbol);

INSERT INTO RoleModuleRole2Application (R2A_ROLE_ID, R2A_APP_ID)
SELECT ROLE_ID, APP_ID FROM RoleModuleRole, RoleModuleApplication
WHERE APP_NAME = 'VIP' AND ROL_SYMBOL IN ('VIP_USER_EDT', 'VIP_HUNT_EDT', 'VIP_HPER_EDT', 'VIP_ATTR_EDT')
  AND NOT EXISTS (SELECT 1 FROM RoleModuleRole2Application WHERE R2A_ROLE_ID = ROLE_ID AND R2A_APP_ID = APP_ID);

INSERT INTO Account (ACC_NAME, ACC_IS_ACTIVE, ACC_CREATED)
SELECT 'admin', true, now()
WHERE NOT EXISTS (SELECT 1 FROM Account WHERE ACC_NAME = 'admin');

INSERT INTO AccountUser (ACCUSR_ID, ACCUSR_FIRST_NAME, ACCUSR_SURNAME)
SELECT ACC_ID, 'VIP', 'Administrator' FROM Account
WHERE ACC_NAME = 'admin' AND NOT EXISTS (SELECT 1 FROM AccountUser WHERE ACCUSR_ID = ACC_ID);

INSERT INTO AccountPasswordAuthentication (ACCPWD_ACC_ID, ACCPWD_PASSWORD, ACCPWD_EXPIRATION_DATE,
  ACCPWD_LOGINS_AFTER_EXPIRATION_LIMIT, ACCPWD_MISTAKES_LIMIT, ACCPWD_LAST_PASSWORD_VALID)
SELECT ACC_ID, encode(sha256(convert_to('Vip-admin-1', 'UTF8') || s.salt) || s.salt, 'base64'), now() + interval '1 year', 4, 4, true
FROM Account, (SELECT decode('a1b2c3d4e5f6', 'hex') AS salt) s
WHERE ACC_NAME = 'admin' AND NOT EXISTS (SELECT 1 FROM AccountPasswordAuthentication WHERE ACCPWD_ACC_ID = ACC_ID);

INSERT INTO AccountApplication (ACCAPP_ACC_ID, ACCAPP_APP_ID)
SELECT ACC_ID, APP_ID FROM Account, RoleModuleApplication
WHERE ACC_NAME = 'admin' AND APP_NAME = 'VIP'
  AND NOT EXISTS (SELECT 1 FROM AccountApplication WHERE ACCAPP_ACC_ID = ACC_ID AND ACCAPP_APP_ID = APP_ID);

INSERT INTO RoleModuleProfile (PROF_NAME, PROF_DESCRIPTION, PROF_ACTIVE_FROM, PROF_TYPE, PROF_APP_ID, PROF_ACC_ID, PROF_CREATED)
SELECT 'Administrator', 'VIP administrator', now() - interval '1 day', 0, APP_ID, ACC_ID, now()
FROM Account, RoleModuleApplication
WHERE ACC_NAME = 'admin' AND APP_NAME = 'VIP'
  AND NOT EXISTS (SELECT 1 FROM RoleModuleProfile WHERE PROF_ACC_ID = ACC_ID AND PROF_APP_ID = APP_ID);

INSERT INTO RoleModuleProfile2Role (P2R_PROF_ID, P2R_ROLE_ID)
SELECT PROF_ID, ROLE_ID FROM RoleModuleProfile, Account, RoleModuleRole
WHERE PROF_ACC_ID = ACC_ID AND ACC_NAME = 'admin' AND PROF_NAME = 'Administrator'
  AND ROL_SYMBOL IN ('VIP_USER_EDT', 'VIP_HUNT_EDT', 'VIP_HPER_EDT', 'VIP_ATTR_EDT')
  AND NOT EXISTS (SELECT 1 FROM RoleModuleProfile2Role WHERE P2R_PROF_ID = PROF_ID AND P2R_ROLE_ID = ROLE_ID);
