/*
 * Contract that checks one string value and returns a ValidationResult.
 */
namespace Account.ServiceLayer.Utils.CredentialsValidation.Abstract
{
public interface IRegexValidator
{
ValidationResult Validate(string a_value);
}
}
