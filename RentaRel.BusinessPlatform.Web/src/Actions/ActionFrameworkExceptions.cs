// The namespace of the action framework's exceptions, which BaseWebAction imports; none of its types is used in this project.
namespace RentaRel.BusinessPlatform.Common.ActionFramework.Exceptions
{
}

// The namespace of this project's execution contexts, which BaseWebAction imports.
namespace RentaRel.BusinessPlatform.Web.Actions.ExecutionContext
{
}
