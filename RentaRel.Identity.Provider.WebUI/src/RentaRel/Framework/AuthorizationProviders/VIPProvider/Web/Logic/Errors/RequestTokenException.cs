/*
 * Carries a request-token failure whose message is the description that ErrorCodes gives for the
 * supplied code, optionally wrapping the underlying exception.
 */
using System;
using System.Runtime.Serialization;

namespace RentaRel.Framework.AuthorizationProviders.VIPProvider.Web.Logic.Errors;

/// <summary>
/// Exception in a case of wrong RequestToken.
/// </summary>
[Serializable]
public class RequestTokenException : Exception
{
	public RequestTokenException(string a_ErrorCode)
		: base(ErrorCodes.GetErrorCodeDescription(a_ErrorCode))
	{
	}
	
	public RequestTokenException()
	{
	}

	public RequestTokenException(string a_ErrorCode, Exception a_ex)
		: base(ErrorCodes.GetErrorCodeDescription(a_ErrorCode), a_ex)
	{
	}

	/// <summary>
	/// Needed for the type to be deserialised, since it is marked Serializable.
	/// </summary>
	protected RequestTokenException(SerializationInfo a_serialInfo, StreamingContext a_context)
		: base(a_serialInfo, a_context)
	{
	}
}
