namespace RentaRel.Framework.Serialization
{
    using System;

    /// <summary>
	/// The attribute is used to invoke a specific method immediately after it was deserialized.
	/// </summary>
	/// <example>
	/// The sample demonstrates how to execute some code immediately after an object was deserialized
	/// <code>
	/// [Serializable]
	/// public class Session
	/// {
	/// 	public string UserName;
	/// 	public string UserFriendlyName;
	/// 
	/// 	public bool LoadedFromCache;
	/// 
	/// 	[OnDeserialized]
	/// 	void OnDeserialize()
	/// 	{
	/// 		if (LoadedFromCache) MyServices.Trace("Session was loaded from cache");
	/// 	}
	/// }
	/// </code>
	/// </example>
	/// <seealso cref="SerializationCallbacks"/>
	/// <seealso cref="OnSerializingAttribute"/>
	/// <seealso cref="OnSerializedAttribute"/>
	/// <seealso cref="OnDeserializingAttribute"/>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class OnDeserializedAttribute : Attribute
    {
        /// <summary>
        /// Takes no arguments. Only one may be placed on a method, and it is not inherited by
        /// overrides.
        /// </summary>
        public OnDeserializedAttribute()
        {
        }
    }
}
