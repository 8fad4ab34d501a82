/*
 * A JSON response envelope written back to the client. It echoes the requestId and service of the
 * request and carries either a result or an exception, and JsonString serializes the whole object
 * with JsonHelper.
 */
using System;
using Newtonsoft.Json;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy
{
	/// <summary>
	/// Obiekt reprezentujący odpowiedź JSON
	/// </summary>
	public class JsonWsResponse
	{
		#region Właściwości

		/// <summary>
		/// Identyfikator requestu - jest on impletnetowany przez wywołującego, jest on kopiowany w odpowiedzi serwera co testuje połączenie.
		/// </summary>
		[JsonProperty("requestId")]
		public string RequestId { get; set; }
		/// <summary>
		/// Wynik. Jeżeli result jest null i exception jest null wtedy, metoda RPC jest zwrotna (void).
		/// Podczas obsługi zdarzenia onComplete, result jest null jeżeli exception jest a exception != null.
		/// </summary>
		[JsonProperty("result")]
		public object Result { get; set; }
		/// <summary>
		/// Nazwa serwisu + nazwa namespace
		/// </summary>
		[JsonProperty("service")]
		public object Service { get; set; }
		/// <summary>
		/// Jeżeli w wywoływanej metodzie nie wystąpił błąd, exception jest null;
		/// Podczas obsługi zdarzenia onComplete, gdy exception != null, result jest zawsze null.
		/// </summary>
		[JsonProperty("exception")]
		public JsonWsException Exception { get; set; }

		/// <summary>
		/// Zwraca biężący obiekt JSON w formatyowanie JSON string.
		/// </summary>
		[JsonIgnore()]
		public string JsonString
		{
			get
			{
				// The object is serialized again on every read. The JsonIgnore attribute keeps
				// this property out of its own output.
				return JsonHelper.ToJson(this);
			}
		}

		#endregion Właściwości
	}
}
