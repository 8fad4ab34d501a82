/*
 * Accepts any number of letters, digits, dots and commas, including an empty string.
 */
namespace Account.ServiceLayer.Utils.CredentialsValidation.Impl
{
    public class UsernameRegexValidator : RegexValidator
    {
        private const string ValidationRegexPattern = @"^[a-z,A-Z,0-9,\.]*$";
        protected override string GetValidationRegexPattern()
        {
            return ValidationRegexPattern;
        }
    }
}
