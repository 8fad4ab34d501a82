namespace Vip.DomainModel.Account.Versions
{
    /// <summary>
    /// Carries no fields of its own; all version and audit data comes from VersionObject.
    /// </summary>
    public class AccountVersion : History.DomainModel.VersionObject
    {
        public AccountVersion() : base() { }
    }
}
