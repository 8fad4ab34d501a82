namespace RentaRel.Framework.Environment.Configuration {

using System;
using System.Collections.Concurrent;

/// <summary>
/// Translates configuration values (e.g. replaces their <c>{KEY}</c> placeholders) through the function set by
/// the environment, and keeps the values translated so far until they are reloaded.
/// </summary>
public static class CentralConfigurationHelper {

    private static readonly ConcurrentDictionary<string, string> Sm_translated = new ConcurrentDictionary<string, string>();
    private static Func<string, string> Sm_translate = a_value => a_value;

    /// <summary>
    /// Sets the function that translates a configuration value; until it is set, values stay as they are.
    /// </summary>
    public static void SetTranslateConfigValueDelegate(Func<string, string> a_translate) {
        Sm_translate = a_translate ?? throw new ArgumentNullException(nameof(a_translate));
        Sm_translated.Clear();
    }

    /// <summary>
    /// Returns the translated configuration value.
    /// </summary>
    public static string TranslateConfigValue(string a_value) {
        return a_value == null ? null : Sm_translated.GetOrAdd(a_value, Sm_translate);
    }

    /// <summary>
    /// Forgets the values translated so far, so that they are translated again (e.g. after the configuration changed).
    /// </summary>
    public static void ReloadTranslatedValues() {
        Sm_translated.Clear();
    }
}

}
