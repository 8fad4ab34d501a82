namespace RentaRel.Framework.AuthorizationProviders.VIPMembershipProvider.Validation
{
    /// <summary>
    /// Checks a configuration value of the membership provider.
    /// </summary>
    public interface IValidator
    {
        string ErrorMessage { get; }

        bool Validate(object value);
    }
}
