using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using RentaRel.Framework.Environment.Properties;

namespace RentaRel.Framework.Environment.Diagnostics.Impl
{
    /// <summary>
    /// Klasa zapewniajƒÖca podstawowƒÖ weryfikacjƒô wpis√≥w w App.config.
    /// </summary>
    public class AppSettingsCheck : IDiagnosable
    {
        /// <summary>
        /// Used as the Source of every result this check returns, so all AppSettings results group
        /// under one label.
        /// </summary>
        private const string AppSettingsSection = "Sekcja AppSettings";

        private readonly string m_parameterName;

        private readonly Regex m_validatingRegEx;

        /// <summary>
        /// Defaults to true, so constructors that do not take this flag treat a missing key as
        /// acceptable.
        /// </summary>
        private readonly bool m_mayNotExist = true;

        /// <summary>
        /// Defaults to true; only the four-argument constructor can make an empty value an error.
        /// </summary>
        private readonly bool m_canBeEmpty = true;

        /// <summary>
        /// Konstruktor obiektu AppSettingsCheck.
        /// </summary>
        /// <param name="a_parameterName">Nazwa klucza aplikacji <i>AppSetting</i> dla kt√≥rego ma zostaƒá wykonana diagnostyka.</param>
        public AppSettingsCheck( string a_parameterName )
        {
            m_parameterName = a_parameterName;
        }

        /// <summary>
        /// Konstruktor obiektu AppSettingsCheck.
        /// </summary>
        /// <param name="a_parameterName">Nazwa klucza aplikacji <i>AppSetting</i> dla kt√≥rego ma zostaƒá wykonana diagnostyka.</param>
        /// <param name="a_mayNotExist">Warto≈õƒá wskazujƒÖca czy wpis w wyszcze≈õlnionym kluczu mo≈ºe nie byƒá znaleziony.</param>
        public AppSettingsCheck( string a_parameterName, bool a_mayNotExist )
        {
            m_parameterName = a_parameterName;
            m_mayNotExist = a_mayNotExist;
        }

        /// <summary>
        /// Konstruktor obiektu AppSettingsCheck.
        /// </summary>
        /// <param name="a_parameterName">Nazwa klucza aplikacji <i>AppSetting</i> dla kt√≥rego ma zostaƒá wykonana diagnostyka.</param>
        /// <param name="a_validatingRegEx">Regularne wyra≈ºenie za pomocƒÖ kt√≥rego sprawdzana ma zostaƒá warto≈õƒá wyszczeg√≥lnionego klucza.</param>
        public AppSettingsCheck( string a_parameterName, Regex a_validatingRegEx )
        {
            m_parameterName = a_parameterName;
            m_validatingRegEx = a_validatingRegEx;
        }

        /// <summary>
        /// Konstruktor obiektu AppSettingsCheck.
        /// </summary>
        /// <param name="a_parameterName">Nazwa klucza aplikacji <i>AppSetting</i> dla kt√≥rego ma zostaƒá wykonana diagnostyka.</param>
        /// <param name="a_mayNotExist">Wska≈∫nik mo≈ºliwo≈õci istnienia wyszczeg√≥lnionego klucza w konfiguracji.</param>
        /// <param name="a_validatingRegEx">Regularne wyra≈ºenie za pomocƒÖ kt√≥rego sprawdzana ma zostaƒá warto≈õƒá wyszczeg√≥lnionego klucza.</param>
        public AppSettingsCheck( string a_parameterName, bool a_mayNotExist, Regex a_validatingRegEx )
        {
            m_parameterName = a_parameterName;
            m_mayNotExist = a_mayNotExist;
            m_validatingRegEx = a_validatingRegEx;
        }

        /// <summary>
        /// Konstruktor obiektu AppSettingsCheck.
        /// </summary>
        /// <param name="a_parameterName">Nazwa klucza aplikacji <i>AppSetting</i> dla kt√≥rego ma zostaƒá wykonana diagnostyka.</param>
        /// <param name="a_mayNotExist">Wska≈∫nik mo≈ºliwo≈õci istnienia wyszczeg√≥lnionego klucza w konfiguracji.</param>
        /// <param name="a_validatingRegEx">Regularne wyra≈ºenie za pomocƒÖ kt√≥rego sprawdzana ma zostaƒá warto≈õƒá wyszczeg√≥lnionego klucza.</param>
        /// <param name="a_canBeEmpty">Wska≈∫nik mo≈ºliwo≈õci posiadania wyszczeg√≥lnionego klucza pustej warto≈õci.</param>
        public AppSettingsCheck( string a_parameterName,
                                 bool a_mayNotExist,
                                 Regex a_validatingRegEx,
                                 bool a_canBeEmpty )
        {
            m_parameterName = a_parameterName;
            m_mayNotExist = a_mayNotExist;
            m_validatingRegEx = a_validatingRegEx;
            m_canBeEmpty = a_canBeEmpty;
        }

        /// <summary>
        /// Procedura przeprowaadzajƒÖca diagnostykƒô podanego klucza.
        /// </summary>
        /// <returns>Lista wynik√≥w diagnostyki.</returns>
        public IEnumerable<DiagnosticResult> Diagnose()
        {
            // Always yields exactly one result, and DoCheck runs only when the sequence is
            // enumerated, not when Diagnose is called.
            yield return DoCheck();
        }

        private DiagnosticResult DoCheck()
        {
            // Existence is checked first because AppSettings returns null for a missing key, which
            // could not be told apart from an empty value.
            if ( !CheckParameterExists( m_parameterName ) )
            {
                if ( !m_mayNotExist )
                {
                    // A missing mandatory key ends the check here, so the emptiness and pattern
                    // rules are never reached for it.
                    return DiagnosticResult.ErrorWithSource( AppSettingsSection, Resources.Parametr0NieZostalOdnalezionyWKonfiguracji, m_parameterName );
                }

                // A missing optional key still produces an Ok result, so the caller always gets
                // one entry per key.
                return DiagnosticResult.OkWithSource( AppSettingsSection, Resources.OpcjonalnyParametr0NieZostalOdnalezionyWKonfiguracji, m_parameterName );
            }

            // An empty value passes this step unless m_canBeEmpty was set to false.
            if ( !m_canBeEmpty && !CheckParameterHasValue( m_parameterName ) )
            {
                return DiagnosticResult.ErrorWithSource( AppSettingsSection, Resources.Parametr0ZnajdujeSieWKonfiguracjiAleNieUstawionoMuZadnejWartosci, m_parameterName );
            }

            // IsMatch runs on the current AppSettings value, so an empty value allowed by the step
            // above must also satisfy the pattern or it is reported as an error.
            if ( m_validatingRegEx != null
                 && !CheckParameterHasCorrectValue( ConfigurationManager.AppSettings[m_parameterName], m_validatingRegEx ) )
            {
                return DiagnosticResult.ErrorWithSource( AppSettingsSection, Resources.Parametr0ZnajdujeSieWKonfiguracjiAleJegoWartoscJestNiezgodnaZeSprawdzajacymGoWyrazeniemRegularnym1, m_parameterName, m_validatingRegEx );
            }

            return DiagnosticResult.OkWithSource( AppSettingsSection, Resources.Parametr0ZnajdujeSieWKonfiguracjiISpelniaWszystkieSprawdzaneWarunki, m_parameterName );
        }

        private static bool CheckParameterExists( string a_parameterName )
        {
            // The comparison is ordinal and case sensitive, so "Key" and "key" count as different
            // names even where AppSettings lookups would treat them as the same.
            return ConfigurationManager.AppSettings.Cast<string>().Any(strKeyName => strKeyName.Equals(a_parameterName));
        }

        private static bool CheckParameterHasValue( string a_parameterName )
        {
            return !string.IsNullOrEmpty( ConfigurationManager.AppSettings[a_parameterName] );
        }

        private static bool CheckParameterHasCorrectValue( string a_parameterName, Regex a_validatingRegEx )
        {
            // The argument here is the setting's value, not its name, because DoCheck passes in
            // the looked-up value.
            return a_validatingRegEx.IsMatch( a_parameterName );
        }
    }
}
