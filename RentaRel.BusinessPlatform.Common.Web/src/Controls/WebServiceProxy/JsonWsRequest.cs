/*
 * A JSON request envelope naming the service, the method, a caller-chosen requestId and the call's
 * parameters, mapped to lowercase JSON names through Newtonsoft attributes. Instances are meant to
 * come from FromJson. Parameters is an object array, so the types of individual arguments are not
 * fixed at this stage.
 */
using System;

using Newtonsoft.Json;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy
{
	/// <summary>
	/// Obiekt reprezentujący żądanie JSON
	/// </summary>
	public class JsonWsRequest
	{
		#region Właściwości

		/// <summary>
		/// Nazwa wywoływanej metody
		/// </summary>
		[JsonProperty("method")]
		public string Method { get; set; }
		/// <summary>
		/// Identyfikator requestu - jest on impletnetowany przez wywołującego,
		/// jest on kopiowany w odpowiedzi serwera co testuje połączenie.
		/// </summary>
		[JsonProperty("requestId")]
		public string RequestId { get; set; }
		/// <summary>
		/// Nazwa i namespace serwisu
		/// </summary>
		[JsonProperty("service")]
		public string Service { get; set; }
		/// <summary>
		/// Parametry wywoływanej metody
		/// </summary>
		[JsonProperty("parameters")]
		public object[] Parameters { get; set; }

		#endregion Właściwości

		#region Konstruktory

		/// <summary>
		/// Tworzy nowy obiekt na podstawie JSON string.
		/// </summary>
		public static JsonWsRequest FromJson(string jsonValue)
		{
			// Deserializes through JsonHelper into this type. That requires the public
			// parameterless constructor below, which is marked obsolete to steer other callers to
			// this method.
			return (JsonWsRequest)JsonHelper.FromJson(jsonValue, typeof(JsonWsRequest));
		}

		/// <summary>
		/// Do użytku wewnątrz assembly JsonRPC
		/// Konstruktor dla serializera/deserializera JSON
		/// Do tworzenia obektów służy statyczna metoda FromJson
		/// </summary>
		[Obsolete("Konstruktor jest udostępniony tylko dla biblioteki serializującej, do tworzenia obietków służy JsonWsRequest.FromJson(string a_strJsonString).")]
		public JsonWsRequest()
		{
		}

		#endregion Konstruktory
	}
}
