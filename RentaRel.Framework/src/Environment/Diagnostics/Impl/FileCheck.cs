/*
 * Reports, as a single DiagnosticResult, whether a file's access control list grants read or write
 * access. File.GetAccessControl supplies the list, and the base class's CanRead or CanWrite judges
 * it according to the rights chosen at construction. A missing file, denied access or any other
 * exception becomes an Error result instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using RentaRel.Framework.Environment.Properties;

namespace RentaRel.Framework.Environment.Diagnostics.Impl
{
    /// <summary>
    /// Diagnostyka dostƒôpu do plik√≥w.
    /// </summary>
    /// <remarks>
    /// <para>Ta klasa nie dzia≈Ça w .NET Core 3.1</para>
    /// </remarks>
    public class FileCheck : FileSystemCheck
    {
        /// <summary>
        /// Konstruktor obiektu FileCheck.
        /// </summary>
        /// <param name="filePath">≈öcie≈ºka pliku.</param>
        /// <param name="rights">Uprawnienie sprawdzane w procesie diagnostyki.</param>
        public FileCheck( string filePath, FileSystemRightsToCheck rights )
            : base( filePath, rights )
        {
        } // ctor

        /// <summary>
        /// Metoda wykonujƒÖca podstawowƒÖ diagnostykƒô operacji plikowych na pliku.
        /// </summary>
        /// <returns>Wyniki wykonanej diagnostyki.</returns>
        public override IEnumerable<DiagnosticResult> Diagnose()
        {
            try
            {
                FileSecurity fileSecurity = File.GetAccessControl( path );
                if ( fileSecurity == null )
                {
                    // A null list ends the check with an Error before the rule checks run.
                    return new[] { DiagnosticResult.Error( Resources.FileCheckDiagnoseNieMoznaUzyskacListyUprawnien, path ) };
                }

                // Any rights value other than CheckRead is treated as a write check. Access counts
                // as granted only if an Allow rule holds every bit of the mask and no Deny rule
                // does.
                if ( rights == FileSystemRightsToCheck.CheckRead )
                {
                    if ( CanRead( fileSecurity ) )
                    {
                        return new[] { DiagnosticResult.Ok( Resources.FileCheckDiagnoseOdczytZPliku0Mozliwy, path ) };
                    }
                    return new[] { DiagnosticResult.Error( Resources.FileCheckDiagnoseBrakUprawnienDoOdczytu, path ) };
                }
                else
                {
                    if ( CanWrite( fileSecurity ) )
                    {
                        return new[] { DiagnosticResult.Ok( Resources.FileCheck_Diagnose_Zapis_do_pliku_mozliwy, path ) };
                    }
                    return new[] { DiagnosticResult.Error( Resources.FileCheckDiagnoseBrakUprawnienDoZapisu, path ) };
                }
            }
            catch ( FileNotFoundException )
            {
                // The specific catches must precede the general one, as C# requires. Each gives
                // its own Error message.
                return new[] { DiagnosticResult.Error( Resources.FileCheck_Plik__nie_istnieje, path ) };
            }
            catch ( UnauthorizedAccessException )
            {
                return new[] { DiagnosticResult.Error( Resources.FileCheckBrakUprawnienDoPliku, path ) };
            }
            catch ( Exception ex )
            {
                // The exception itself is passed as an extra message argument after the path.
                return new[] { DiagnosticResult.Error( Resources.FileCheckBladPodczasSprawdzaniaUprawnienDlaPliku, path, ex ) };
            }
        } // Diagnose
    }
}
