using System;
using System.Runtime.Serialization;

namespace Account.ServiceLayer.DataTransfer
{
/// <summary>
/// Represents general login attempt result to be handled by client side logic.
/// </summary>
[Flags]
[DataContract]
public enum AuthenticationResult
{
/// <summary>
/// Flags value meaning no result; it has no EnumMember, so it is not part of the data contract.
/// </summary>
None = 0,

/// <summary>
/// Login attempt was successful.
/// </summary>
[EnumMember]


Success = 1,

/// <summary>
/// Invalid login name or password.
/// </summary>
[EnumMember]


InvalidLoginOrPassword = 2,

/// <summary>
/// Account is inactive.
/// </summary>
[EnumMember]


InactiveAccount = 4,

/// <summary>
/// Access to selected application isn't granted.
/// </summary>
[EnumMember]


AccessToApplicationDenied = 8,

/// <summary>
/// Maximum number of invalid login attempt in selected time frame has been reached.
/// </summary>
[EnumMember]


LoginAttemptLimitReached = 16,

/// <summary>
/// Password has expired.
/// </summary>
[EnumMember]


ExpiredPassword = 32,

/// <summary>
/// An unhandled exception occured.
/// </summary>
[EnumMember]


InternalError = 64,

/// <summary>
/// hasło w słowniku
/// </summary>
[EnumMember]


CommonPassword = 128,

/// <summary>
/// Access to test app isn't granted. Talk to your local administrator.
/// </summary>
[EnumMember]


InactiveProfile = 256,
}
}
