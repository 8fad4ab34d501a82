/*
 * Password check that only limits length: 12 to 128 characters, none of them a line feed.
 */
namespace Account.ServiceLayer.Utils.CredentialsValidation.Impl
{
    public class PasswordRegexValidator : RegexValidator
    {
        private const string ValidationRegexPattern = "^.{12,128}$";
        protected override string GetValidationRegexPattern()
        {
            return ValidationRegexPattern;
        }
    }
}
