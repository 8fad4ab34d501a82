/*
 * Stores a text layout body for one attribute object type; the parameterless constructor leaves
 * both unset, and UpdateBody is the only public setter afterwards.
 */
namespace Attribute.DomainModel
{
    public class AttributesLayout
    {
        public AttributesLayout()
        { }

        public AttributesLayout(AttributeObjectType attribObjectType, string body)
        {
            AttribObjectType = attribObjectType;
            Body = body;
        }


        public virtual int Id { get; protected set; }
        public virtual AttributeObjectType AttribObjectType { get; protected set; }
        public virtual string Body { get; protected set; }

        public virtual void UpdateBody(string body)
        {
            Body = body;
        }
    }
}
