using System.Security.AccessControl;
using System.Security.Principal;
using RentaRel.Framework.Environment.Diagnostics;
using System.Collections.Generic;

namespace RentaRel.Framework.Environment.Diagnostics.Impl
{
    /// <summary>
    /// Zestaw metod do sprawdzania dostƒôpu do system plik√≥w.
    /// </summary>
    public abstract class FileSystemCheck : IDiagnosable
    {
        /// <summary>
        /// Pojedyncze uprawnienie FileSystemRights reprezentujƒÖce bit zapisu do system plik√≥w.
        /// </summary>
        private const FileSystemRights fileSystemWriteRights =
            FileSystemRights.WriteExtendedAttributes |
            FileSystemRights.WriteAttributes       |
            FileSystemRights.Write                 |
            FileSystemRights.CreateFiles           |
            FileSystemRights.CreateDirectories     |
            FileSystemRights.AppendData;

        /// <summary>
        /// Pojedyncze uprawnienie FileSystemRights reprezentujƒÖce bit odczytu z system plik√≥w.
        /// </summary>
        private const FileSystemRights fileSystemReadRights =
            FileSystemRights.ListDirectory         |
            FileSystemRights.ReadAttributes        |
            FileSystemRights.ReadData              |
            FileSystemRights.ReadExtendedAttributes|
            FileSystemRights.ReadPermissions       |
            FileSystemRights.Read;

        /// <summary>
        /// ≈õcie≈ºka do miejsca w system plik√≥w gdzie przeprowadzana jest diagnostyka uprawnie≈Ñ plikowych.
        /// </summary>
        protected readonly string path;

        /// <summary>
        /// Typ operacji na plikach dla kt√≥rych przeprowadzana ma zostaƒá diagnostyka.
        /// </summary>
        protected readonly FileSystemRightsToCheck rights;

        /// <summary>
        /// Inicjalizuje nowƒÖ instancjƒô obiektu <seealso cref="FileSystemCheck"/>
        /// </summary>
        /// <param name="path">Poszukiwana ≈õcie≈ºka do pliku lub folderu w file system</param>
        /// <param name="rights">Typ operacji na plikach</param>
        protected FileSystemCheck( string path, FileSystemRightsToCheck rights )
        {
            // No validation is done here; a null or invalid path only shows up later as an error
            // result from Diagnose.
            this.path = path;
            this.rights = rights;
        } // protected ctor

        /// <summary>
        /// Diagnostyka operacji na plikach.
        /// </summary>
        /// <returns>Wyniki diagnostyki danej operacji.</returns>
        public abstract IEnumerable<DiagnosticResult> Diagnose();

        /// <summary>
        /// Weryfikuje listƒô dostƒôpu system plik√≥w pod kƒÖtem uprawnie≈Ñ do zapisu danych.
        /// <remarks>
        /// W procesie weryfikacji uzyskania uprawnie≈Ñ do zapisu do ≈õcie≈ºki/pliku decydujƒÖce znaczenie ma czy
        /// uprawnienia z bitami zapisu do pliku/katalogu majƒÖ flagƒô DENY czy te≈º ALLOW.
        /// Je≈õli u≈ºytkownik/grupa u≈ºytkownik√≥w mo≈ºe i posiada uprawnienie do zapisu w ≈õcie≈ºce ale znajdujƒÖ siƒô
        /// na wyraznej li≈õcie wyjƒÖtk√≥w w FileSystem.deny = true to bƒôdzie uwa≈ºany ten u≈ºytkownik/grupa, tak jakby
        /// nie posiada≈Ç uprawnie≈Ñ do zapisu w ≈õcie≈ºce nawet je≈õli uprawnienia te widniejƒÖ na li≈õcie uprawnie≈Ñ ACL.
        /// </remarks>
        /// <param name="accessControlList">Lista dostƒôpu file systemu.</param>
        /// <returns>Warto≈õƒá okre≈õlajƒÖca czy dane uprawnienia zezwalajƒÖ na zapis.</returns>
        protected bool CanWrite( FileSystemSecurity accessControlList )
        {
            // The rules are not filtered by identity, so an allow for one account and a deny for
            // another still add up to "no write".
            bool isAllowRuleFound = false, isDenyRuleFound = false;
            // Both explicit and inherited rules are read, and identities are returned as SIDs so
            // that no account names need to be resolved.
            foreach ( FileSystemAccessRule fileSystemAccessRule in accessControlList.GetAccessRules(true, true, typeof(SecurityIdentifier)) )
            {
                // Je≈õli uprawnienia zezwalajƒÖ
                if ( (fileSystemWriteRights & fileSystemAccessRule.FileSystemRights) == fileSystemWriteRights )
                {
                    // Zezwolenie jest
                    if ( fileSystemAccessRule.AccessControlType == AccessControlType.Allow )
                        isAllowRuleFound = true;
                    else if ( fileSystemAccessRule.AccessControlType == AccessControlType.Deny )
                        isDenyRuleFound = true;
                }
            }
            // Any matching deny wins, and an ACL with no matching rules returns false.
            return isAllowRuleFound && !isDenyRuleFound;
        } // CanWrite

        /// <summary>
        /// Weryfikuje listƒô dostƒôpu system plik√≥w pod kƒÖtem uprawnie≈Ñ do odczytu danych.
        /// <remarks>
        /// W procesie weryfikacji uzyskania uprawnie≈Ñ do odczytu z ≈õcie≈ºki/pliku decydujƒÖce znaczenie ma czy
        /// uprawnienia z bitami odczytu z pliku/katalogu majƒÖ flagƒô DENY czy te≈º ALLOW.
        /// Je≈õli u≈ºytkownik/grupa u≈ºytkownik√≥w mo≈ºe i posiada uprawnienie do odczytu w ≈õcie≈ºce ale znajdujƒÖ siƒô
        /// na wyraznej li≈õcie wyjƒÖtk√≥w w FileSystem.deny = true to bƒôdzie uwa≈ºany ten u≈ºytkownik/grupa, tak jakby
        /// nie posiada≈Ç uprawnie≈Ñ do odczytu w ≈õcie≈ºce nawet je≈õli uprawnienia te widniejƒÖ na li≈õcie uprawnie≈Ñ ACL.
        /// </remarks>
        /// <param name="accessControlList">Lista dostƒôpu file systemu.</param>
        /// <returns>Warto≈õƒá okre≈õlajƒÖca czy dane uprawnienia zezwalajƒÖ na odczyt.</returns>
        protected bool CanRead( FileSystemSecurity accessControlList )
        {
            // Uses the same rules as CanWrite: all read bits must be present, and any matching
            // deny gives false no matter which identity it belongs to.
            bool isAllowRuleFound = false, isDenyRuleFound = false;

            foreach ( FileSystemAccessRule fileSystemAccessRule in accessControlList.GetAccessRules(true, true, typeof(SecurityIdentifier)) )
            {
                // Je≈õli uprawnienia zezwalajƒÖ
                if ( ( fileSystemReadRights & fileSystemAccessRule.FileSystemRights ) == fileSystemReadRights )
                {
                    // Zezwolenie jest
                    if ( fileSystemAccessRule.AccessControlType == AccessControlType.Allow )
                        isAllowRuleFound = true;
                    else if ( fileSystemAccessRule.AccessControlType == AccessControlType.Deny )
                        isDenyRuleFound = true;
                }
            }
            // Returns false when no rule grants the full read set.
            return isAllowRuleFound && !isDenyRuleFound;
        } // CanRead
    } // class FileSystemCheck
}
