namespace Hierarchy.DomainModel.IRepositories
{
    /// <summary>
    /// Interface implementing object validity check.
    /// </summary>
    public interface IValidatable
    {
        /// <summary>
        /// Does the validity check.
        /// </summary>
        /// <param name="a_throwOnError">'True' if method should throw UserException on error,
        /// 'false' if exception should not be thrown but should return false.</param>
        bool Validate(bool a_throwOnError);
    }
}
