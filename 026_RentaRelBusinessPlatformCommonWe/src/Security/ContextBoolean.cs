namespace RentaRel.BusinessPlatform.Common.Web.Security
{
    /// <summary>
    /// A three-valued setting where ContextDependent leaves the choice to the request context.
    /// </summary>
    public enum ContextBoolean
    {
        True,
        False,
        ContextDependent
    }
}
