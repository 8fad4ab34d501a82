/*
 * Empty response type with no members, so it carries no data back.
 */
namespace Attribute.Services.UpdateAttributesLayout
{
    public class UpdateAttributesLayoutResponse
    {
    }
}
