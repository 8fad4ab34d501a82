/*
 * Base for pattern-based checks: a subclass supplies the pattern, Validate fetches it once through
 * Initialize and matches the value against it, and the outcome comes back in a new
 * ValidationResult.
 */
using System.Text.RegularExpressions;
using Account.ServiceLayer.Utils.CredentialsValidation.Abstract;

namespace Account.ServiceLayer.Utils.CredentialsValidation.Impl
{
    public abstract class RegexValidator : IRegexValidator
    {
        private bool m_Initialized;
        private string m_Pattern;
        protected abstract string GetValidationRegexPattern();

       public virtual ValidationResult Validate(string a_value)
        {
            Initialize();
            var validationResult = new ValidationResult();
            // A new Regex is built from the cached pattern on every call, and a null value makes
            // IsMatch throw.
            var reg = new Regex(m_Pattern);
            validationResult.IsValid = reg.IsMatch(a_value);
            return validationResult;
        }

        private void Initialize()
        {
            if (!m_Initialized)
            {
                m_Pattern = GetValidationRegexPattern();
            }
            m_Initialized = true;
        }
    }
}
