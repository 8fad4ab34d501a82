/*
 * Tree node of integer ids whose child list serializes to JSON under the key "c".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RentaRel.archITekt.Sdo.Core.Data
{
	public class KeyHierarchy
	{
		public int Id { get; set; }
		[JsonProperty("c")]
		public IList<KeyHierarchy> Children { get; set; }
	}
}
