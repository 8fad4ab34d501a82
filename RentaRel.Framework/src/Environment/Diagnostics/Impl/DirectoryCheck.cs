/*
 * Checks whether a directory's access control list allows reading or writing, and reports the
 * outcome as a single DiagnosticResult. The list is read with Directory.GetAccessControl and
 * passed to the base class's CanRead or CanWrite, depending on the rights given at construction.
 * Any failure to read the list becomes an Error result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using RentaRel.Framework.Environment.Properties;

namespace RentaRel.Framework.Environment.Diagnostics.Impl
{
    public class DirectoryCheck : FileSystemCheck
    {
        /// <summary>
        /// Konstruktor obiektu DirectoryCheck.
        /// </summary>
        /// <param name="directoryPath">≈öcie≈ºka katalogu.</param>
        /// <param name="rights">Uprawnienie sprawdzane w procesie diagnostyki.</param>
        public DirectoryCheck( string directoryPath, FileSystemRightsToCheck rights )
            : base( directoryPath, rights )
        {
        } // ctor

        /// <summary>
        /// Metoda wykonujƒÖca podstawowƒÖ diagnostykƒô operacji plikowych na katalogu.
        /// </summary>
        /// <returns>Wyniki wykonanej diagnostyki.</returns>
        public override IEnumerable<DiagnosticResult> Diagnose()
        {
            try
            {
                DirectorySecurity directorySecurity = Directory.GetAccessControl( path );
                // A null list is reported as an Error instead of being passed to the rule checks.
                if ( directorySecurity == null )
                {
                    return new[]
                    {
                        DiagnosticResult.Error( Resources.DirectoryCheckDiagnoseNieMoznaUzyskacListyUprawnien, path )
                    };
                }

                // Any rights value other than CheckRead is treated as a write check. CanRead and
                // CanWrite succeed only when some Allow rule covers the whole read or write mask
                // and no Deny rule does.
                if ( rights == FileSystemRightsToCheck.CheckRead )
                {
                    if ( CanRead( directorySecurity ) )
                    {
                        return new[] { DiagnosticResult.Ok( Resources.DirectoryCheckDiagnoseOdczytZKatalogu0Mozliwy, path ) };
                    }
                    return new[] { DiagnosticResult.Error( Resources.DirectoryCheckDiagnoseBrakUprawnienDoOdczytu, path ) };
                }
                else
                {
                    if ( CanWrite( directorySecurity ) )
                    {
                        return new[] { DiagnosticResult.Ok( Resources.DirectoryCheck_Diagnose_Zapis_do_katalogu_mozliwy, path ) };
                    }
                    return new[] { DiagnosticResult.Error( Resources.DirectoryCheckDiagnoseBrakUprawnienDoZapisu, path ) };
                }
            }
            catch ( DirectoryNotFoundException )
            {
                // C# requires these specific catches to stay before the general one. Each one maps
                // its failure to its own Error message.
                return new[] { DiagnosticResult.Error( Resources.DirectoryCheck_Katalog__nie_istnieje, path ) };
            }
            catch ( UnauthorizedAccessException )
            {
                return new[] { DiagnosticResult.Error( Resources.DirectoryCheckBrakUprawnienDoKatalogu, path ) };
            }
            catch ( Exception ex )
            {
                // Any other exception is passed to the message as an extra argument, alongside the
                // path.
                return new[] { DiagnosticResult.Error( Resources.DirectoryCheckBladPodczasSprawdzaniaUprawnienDlaKatalogu, path, ex ) };
            }
        } // Diagnose
    }
}
