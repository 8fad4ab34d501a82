/*
 * Reads provider settings from a NameValueCollection by key. It returns the stored string when the
 * key is present. When the key is absent, it returns a caller-supplied default or throws a
 * ConfigurationErrorsException that names the provider. Present values are checked by an
 * IValidator obtained from ValidatorFactory, and the four-argument overload uses the "NoValidator"
 * entry. The provider name is captured once in the constructor and is used only to build error
 * text.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using RentaRel.Framework.AuthorizationProviders.VIPMembershipProvider.Validation;

namespace RentaRel.Framework.AuthorizationProviders.VIPMembershipProvider
{
  /// <summary>
  /// Provides configuration reader with internal exceptions.
  /// </summary>
  internal class InternalProviderConfigReader
  {
    #region Constants / Static Fields

    /// <summary>
    /// Format slots: {0} is the missing key and {1} is the provider name captured by the
    /// constructor.
    /// </summary>
    private const string CONFIG_INCOMPLETE = "The key '{0}' is not provided in configuration section for provider '{1}'.";
    /// <summary>
    /// Only {0} is formatted here; the caller appends the validator's ErrorMessage after a single
    /// space.
    /// </summary>
    private const string VALIDATION_ERROR = "Validation of key '{0}' has failed.";

    #endregion

    
    #region Fields

    private string _providerName;
    #endregion


    #region Constructor

    /// <summary>
    /// Initializes new instance of <see cref="InternalProviderConfigReader"/> class.
    /// </summary>
    /// <param name="providerName">Name of provider for which configuration is read.</param>
    public InternalProviderConfigReader(string providerName)
    {
      _providerName = providerName;
    }

    #endregion


    #region Public Methods

    /// <summary>
    /// Returns config value for specified key. Delegates call to <see cref="GetConfigValue(NameValueCollection, string, bool, IValidator, string)"/> without validation of the value.
    /// </summary>
    /// <param name="a_config">Configuration to be read.</param>
    /// <param name="a_key">Key to check value for.</param>
    /// <param name="a_required">Indicates whether specified key is required or not.</param>
    /// <param name="a_defaultValue">Default value to be returned when the key is not provided and not required.</param>
    /// <returns>Value read from <paramref name="a_config"/> for specified <paramref name="a_key"/> or <paramref name="a_defaultValue"/>.</returns>
    public string GetConfigValue(NameValueCollection a_config, string a_key, bool a_required, string a_defaultValue)
    {
      // NoValidator accepts every value, so this overload throws only when a required key is
      // absent.
      return GetConfigValue(a_config, a_key, a_required, ValidatorFactory.GetValidator("NoValidator"), a_defaultValue);
    }

    /// <summary>
    /// Returns config value for specified key. If config not contains specified key 
    /// and <paramref name="a_isRequied"/> is true then exception is throw, otherwise <paramref name="a_defaultValue"/> is returned. Value for given key (<paramref name="a_key"/>) 
    /// is validated with <paramref name="a_validator"/>. To validate boolean values use <see cref="Validation.Impl.BooleanValidator"/>.
    /// </summary>
    /// <returns>Config values or of <paramref name="a_defaultValue"/> if not specified.</returns>
    public string GetConfigValue(NameValueCollection a_config, string a_key, bool a_isRequied, IValidator a_validator, string a_defaultValue)
    {
      // The match uses string.Equals, which is ordinal and case-sensitive, so a configured
      // "timeout" does not satisfy a request for "Timeout" and counts as absent. A key that is
      // present with any value, even an empty string, takes the else branch.
      if (!Array.Exists(a_config.AllKeys, k => k.Equals(a_key)))
      {
        // An optional missing key returns a_defaultValue unchanged, which may itself be null.
        if (a_isRequied)
          throw new ConfigurationErrorsException(String.Format(CONFIG_INCOMPLETE, a_key, _providerName));
        else
          return a_defaultValue;
      }
      else
      {
        // A present value that fails validation throws rather than falling back to the default, so
        // a malformed setting is never silently replaced.
        if (!a_validator.Validate(a_config[a_key]))
          throw new ConfigurationErrorsException(String.Format(VALIDATION_ERROR, a_key) + " " + a_validator.ErrorMessage);

        return a_config[a_key];
      }
    }

    #endregion
  }
}
