namespace RentaRel.BusinessPlatform.Common.Web.DynamicValues
{
    /// <summary>
    /// Use to provide identifier for dynamic context.
    /// </summary>
    public interface IDynamicContextId
    {
        /// <summary>
        /// Key that tells one dynamic context apart from another.
        /// </summary>
        string Identifier { get; }
    }
}
