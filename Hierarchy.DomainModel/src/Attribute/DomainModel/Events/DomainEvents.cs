/*
 * Defines the attribute module's outcome events as shared static instances carrying no data, so
 * they are told apart only by reference, for example by checking whether a result list contains
 * DomainEvents.EmptyValue.
 */
using DomainModelEvents;

namespace Attribute.DomainModel.Events
{
    public static class DomainEvents
    {
        /// <summary>
        /// Each instance is shared by every caller and thread; a callback set on one through
        /// SetCallback replaces the previous one for all users.
        /// </summary>
        public static readonly DomainEvent ActionSuccess = new DomainEvent();
        public static readonly DomainEvent EmptyValue = new DomainEvent();
        public static readonly DomainEvent AttributeNameNotUnique = new DomainEvent();
        public static readonly DomainEvent IncorrectTypeValue = new DomainEvent();
        public static readonly DomainEvent MaxValue = new DomainEvent();
        public static readonly DomainEvent MinValue = new DomainEvent();
        public static readonly DomainEvent MaxLength = new DomainEvent();
        public static readonly DomainEvent MinLength = new DomainEvent();
        public static readonly DomainEvent IncorrectFormatValue = new DomainEvent();
        public static readonly DomainEvent TypeNotSupported = new DomainEvent();
        public static readonly DomainEvent Error = new DomainEvent();
        public static readonly DomainEvent AttributeIsRequired = new DomainEvent();
        public static readonly DomainEvent AttributeNameEmpty = new DomainEvent();
        public static readonly DomainEvent AttributeTypeNameEmpty = new DomainEvent();
        public static readonly DomainEvent AttributeChoiceDontExist = new DomainEvent();
    }
}
