// The namespace of the action framework's exceptions, which BaseWebAction imports; none of its types is used in this part.
namespace RentaRel.BusinessPlatform.Common.ActionFramework.Exceptions
{
}

// The namespace of this part's execution contexts, which BaseWebAction imports while its files wait for 019 and 010 (csproj).
namespace RentaRel.BusinessPlatform.Web.Actions.ExecutionContext
{
}
