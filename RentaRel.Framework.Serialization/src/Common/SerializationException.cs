/*
 * Exception carrying the failing type's assembly-qualified name and a member name, both as
 * strings. They are written to and restored from SerializationInfo under the keys "type" and
 * "member", so they survive runtime serialization of the exception.
 */
using System;
using System.Runtime.Serialization;

namespace RentaRel.Framework.Serialization.Common
{
    [Serializable]
    public sealed class SerializationException : Exception
    {
        public string Type { get; private set; }
        public string Member { get; private set; }

        public SerializationException(Type a_type, string a_member, string a_message) :
            base(a_message)
        {
            // a_type must not be null; only its name is kept, so the exception holds no Type
            // reference.
            this.Type = a_type.AssemblyQualifiedName;
            this.Member = a_member;
        }

        private SerializationException(SerializationInfo a_serializationInfo, StreamingContext a_streamingContext) :
            base(a_serializationInfo, a_streamingContext)
        {
            this.Type = a_serializationInfo.GetString("type");
            this.Member = a_serializationInfo.GetString("member");
        }

        public override void GetObjectData(SerializationInfo a_serializationInfo, StreamingContext a_streamingContext)
        {
            base.GetObjectData(a_serializationInfo, a_streamingContext);
            a_serializationInfo.AddValue("type", this.Type);
            a_serializationInfo.AddValue("member", this.Member);
        }
    }
}
