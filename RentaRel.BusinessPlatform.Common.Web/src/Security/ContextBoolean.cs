namespace RentaRel.BusinessPlatform.Common.Web.Security
{
    /// <summary>
    /// A three-valued setting where ContextDependent leaves the choice to the request context.
    /// </summary>
    public enum ContextBoolean
    {
        True,
        False,
        ContextDependent,

        // The names the web site's settings use for the same three values.
        Always = True,
        Never = False,
        OnlyDesigner = ContextDependent,
        Analyze = ContextDependent
    }
}
