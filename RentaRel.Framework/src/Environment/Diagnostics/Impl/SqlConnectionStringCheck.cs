/*
 * Checks one named entry in the connectionStrings section and returns a list of diagnostic
 * results. A missing entry yields a single Error. Otherwise an optional providerName Warning comes
 * first, then the results from Check. Check combines a parse of the connection string's parts with
 * a real attempt to open a connection. Both steps run, and their findings are merged, with an Ok
 * result only when neither reported anything.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using RentaRel.Framework.Environment.Properties;

namespace RentaRel.Framework.Environment.Diagnostics.Impl
{
    /// <summary>
    ///     Weryfikuje wpis w konfiguracji statycznej connection string przeznaczony dla MS SQL.
    /// </summary>
    public class SqlConnectionStringCheck : IDiagnosable
    {
        private const string ConnectionStringsSection = "Sekcja connectionStrings";

        /// <summary>
        ///     Nazwa zestawu parametr√≥w po≈ÇƒÖczenia z server SQL.
        /// </summary>
        private readonly string m_connectionStringName;

        /// <summary>
        ///     Warto≈õƒá okre≈õlajƒÖca czy sprawdzaƒá poprawno≈õƒá provider-a w <seealso cref="ProviderNames">danych po≈ÇƒÖczenia.</seealso>
        /// </summary>
        private readonly bool m_checkProvider;

        /// <summary>
        ///     Dostƒôpne warto≈õci provider-a dla element√≥w ustawie≈Ñ po≈ÇƒÖczenia z bazƒÖ danych.
        /// </summary>
        public static readonly string[] ProviderNames =
        {
            "System.Data.SqlClient".ToLower()
        };

        /// <summary>
        ///     Konstruktor obiektu SqlConnectionStringCheck.
        /// </summary>
        /// <param name="a_connectionStringName">Nazwa zestawu parametr√≥w po≈ÇƒÖczenia z server SQL.</param>
        public SqlConnectionStringCheck( string a_connectionStringName )
            : this( a_connectionStringName, true )
        {
        } // ctor

        /// <summary>
        ///     Konstruktor obiektu SqlConnectionStringCheck.
        /// </summary>
        /// <param name="a_connectionStringName">Nazwa zestawu parametr√≥w po≈ÇƒÖczenia z server SQL.</param>
        /// <param name="a_checkProvider">Warto≈õƒá okre≈õlajƒÖca czy sprawdzaƒá poprawno≈õƒá provider-a w danych po≈ÇƒÖczenia.</param>
        public SqlConnectionStringCheck( string a_connectionStringName, bool a_checkProvider )
        {
            m_connectionStringName = a_connectionStringName;

            // The single-argument constructor passes true, so provider checking is on by default.
            m_checkProvider = a_checkProvider;
        } // ctor

        /// <summary>
        ///     Weryfikacja danych konfiguracyjnych dla user-a z punktu widzenia ich kompatybilno≈õci z server-em SQL.
        /// </summary>
        /// <returns>Zestaw wynik√≥w weryfikacji.</returns>
        public IEnumerable<DiagnosticResult> Diagnose()
        {
            var diagnosticResults = new List<DiagnosticResult>();
            // Returns null when no entry has this name; that case is reported as an error result.
            ConnectionStringSettings csSettings = ConfigurationManager.ConnectionStrings[ m_connectionStringName ];

            if ( csSettings == null )
            {
                diagnosticResults.Add(
                    DiagnosticResult.Error( "Brak connection stringa w konfiguracji. ConnectionString: '{0}'", m_connectionStringName ) );
                // Returning here means a missing name yields exactly one Error, and no provider or
                // connection checks run.
                return diagnosticResults;
            }

            // Any provider Warning is placed before the results from Check.
            if ( m_checkProvider )
            {
                CheckProvider( csSettings, diagnosticResults );
            }

            diagnosticResults.AddRange( Check( csSettings ) );

            return diagnosticResults;
        } // Diagnose

        private static void CheckProvider( ConnectionStringSettings a_csSettings, List<DiagnosticResult> results )
        {
            string provider = a_csSettings.ProviderName;
            // The provider is lowercased before the lookup, so 'System.Data.SqlClient' in any
            // letter case passes. A missing or empty providerName gives a Warning, not an Error.
            if ( string.IsNullOrEmpty( provider ) || !ProviderNames.Contains( provider.ToLower() ) )
            {
                results.Add(
                    DiagnosticResult.Warning(
                        Resources.ConnectionString0BlednaKonfiguracjaElementuProviderNamePoprawneWartosci1,
                        a_csSettings.Name,
                        string.Join( ", ", ProviderNames ) ) );
            }
        } // CheckProvider

        private static IEnumerable<DiagnosticResult> Check( ConnectionStringSettings a_csSettings )
        {
            try
            {
                // Both steps always run, so a connection is attempted even when DataSource or
                // InitialCatalog was reported missing.
                List<DiagnosticResult> csrs = ValidateConnectionString( a_csSettings );
                DiagnosticResult connResult = ValidateConnection( a_csSettings );
                // The Ok result appears only when there are no findings at all. A Warning alone
                // suppresses it: for example, a missing Password with a working connection returns
                // just that Warning.
                if ( !csrs.Any() && connResult == null )
                {
                    var csrs2 = new List<DiagnosticResult>();
                    csrs2.Add( NewDiagnosticResult( DiagnosticStatus.Ok, Resources.ConnectionString0JestPoprawny, a_csSettings.Name ) );
                    return csrs2;
                }
                // Any connection error is appended after the connection-string findings.
                if ( connResult != null )
                {
                    csrs.Add( connResult );
                }
                return csrs;
            }
            catch ( Exception ex )
            {
                // Reached when ValidateConnectionString throws, for example when
                // SqlConnectionStringBuilder rejects a malformed string. ValidateConnection
                // catches its own failures. The whole check then reduces to a single Error
                // carrying the exception message.
                return new[]
                       {
                           DiagnosticResult.Error(
                               "Błąd podczas sprawdzania connection stringa. ConnectionString: '{0}', szczegóły: {1}",
                               a_csSettings.Name,
                               ex.Message )
                       };
            }
        } // Check

        private static DiagnosticResult ValidateConnection( ConnectionStringSettings a_csSettings )
        {
            try
            {
                // Opens a real connection to the server and disposes of it at once. Null means
                // success. Any failure, such as an unreachable server or a rejected login, becomes
                // an Error carrying the exception message.
                using ( var sqlConnection = new SqlConnection( a_csSettings.ConnectionString ) )
                {
                    sqlConnection.Open();
                }
                return null;
            }
            catch ( Exception ex )
            {
                return NewDiagnosticResult(
                    DiagnosticStatus.Error,
                    Resources.NieMoznaNawiazacPolaczeniaZBazaDanychDlaConnectionString0SzczegolyBledu1,
                    a_csSettings.Name,
                    ex.Message );
            }
        } // ValidateConnection

        private static List<DiagnosticResult> ValidateConnectionString( ConnectionStringSettings a_csSettings )
        {
            // Assigning ConnectionString parses the text and throws on malformed input, which
            // Check turns into an Error.
            var connectionStringBuilder = new SqlConnectionStringBuilder { ConnectionString = a_csSettings.ConnectionString };
            var results = new List<DiagnosticResult>();

            // A missing DataSource or InitialCatalog is an Error, while missing credentials are
            // only Warnings.
            if ( string.IsNullOrEmpty( connectionStringBuilder.DataSource ) )
            {
                results.Add( DiagnosticResult.Error( Resources.WConnectionStringu0BrakujeElementuDataSource, a_csSettings.Name ) );
            }

            if ( string.IsNullOrEmpty( connectionStringBuilder.InitialCatalog ) )
            {
                results.Add( DiagnosticResult.Error( Resources.WConnectionStringu0BrakujeElementuInitialCatalog, a_csSettings.Name ) );
            }

            // With Integrated Security=true, UserID and Password are not checked. For example,
            // 'Data Source=.;Initial Catalog=Db;Integrated Security=true' produces no findings
            // here.
            if ( !connectionStringBuilder.IntegratedSecurity )
            {
                if ( string.IsNullOrEmpty( connectionStringBuilder.UserID ) )
                {
                    results.Add( DiagnosticResult.Warning( Resources.WConnectionStringu0BrakujeElementuUserId, a_csSettings.Name ) );
                }

                if ( string.IsNullOrEmpty( connectionStringBuilder.Password ) )
                {
                    results.Add( DiagnosticResult.Warning( Resources.WConnectionStringu0BrakujeElementuPassword, a_csSettings.Name ) );
                }
            }

            return results;
        } // ValidateConnectionString

        private static DiagnosticResult NewDiagnosticResult( DiagnosticStatus a_diagnosticStatus,
                                                             string a_message,
                                                             params object[] a_params )
        {
            // Only results built by this helper get ConnectionStringsSection as their Source from
            // this class. The Error and Warning results created directly through DiagnosticResult
            // are not given it here.
            return new DiagnosticResult( a_diagnosticStatus, a_message, a_params )
                   {
                       Source = ConnectionStringsSection
                   };
        } // NewDiagnosticResult
    }
}
