/*
 * A named setting with a value and description. All setters are protected, so outside code only
 * reads it.
 */
namespace UserIntegration.DomainModel
{
    public class Setting
    {
        public virtual int Id { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual string Value { get; protected set; }
        public virtual string Description { get; protected set; } 
    }
}
