/*
 * Maps table names to lists of Restrict and converts them to and from JSON text. Serialize writes
 * one object per entry, holding forTableName and filters with short n, v and o members (column
 * name, value, operator). Deserialize reads that shape back and resolves each name through the
 * findColumn lookup for the given list id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters
{
	[Serializable]
	public class RestrictionsList : Dictionary<string, List<Restrict>>
	{
		#region <ctors>
		public RestrictionsList()
		{

		}

		public RestrictionsList(Dictionary<String, List<Restrict>> data) : base()
		{
			foreach (var itemPair in data)
			{
				this.Add(itemPair.Key, itemPair.Value);
			}
		}

		protected RestrictionsList(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}
		#endregion

		public string Serialize()
		{
			// Restrictions without a Subject are skipped, because n is read from Subject.Name.
			string[] data = this.Select(x => JsonConvert.SerializeObject(new
			{
				forTableName = x.Key,
				filters = x.Value
									.Where(y => y.Subject != null)
									.Select(y => new
									{
										n = y.Subject.Name,
										v = y.Value,
										o = y.Operator
									})
									.ToArray()
			})).ToArray();

			// Each entry is serialized on its own and the pieces are joined into one JSON array,
			// so an empty dictionary gives "[]".
			return "[" + string.Join(",", data) + "]";
		}

		public static RestrictionsList Deserialize(Func<string, Guid, IColumn> findColumn, string serializedRestrictions, Guid listId)
		{
			if (string.IsNullOrEmpty(serializedRestrictions))
			{
				// Null or empty input yields an empty list instead of a parse.
				return new RestrictionsList();
			}

			// The table name comes from the first property and the restrictions from the last, so
			// property order matters; a repeated table name makes ToDictionary throw.
			return new RestrictionsList(((JToken)JsonConvert.DeserializeObject<JArray>(serializedRestrictions)).Children().ToDictionary(
					(x => ((JToken)x.First.Children().First()).ToString()),
					x => new List<Restrict>(x.Last.Children().ToList().SelectMany(y => y).Select(y => new Restrict
					{
						Subject = findColumn.Invoke(y.Value<string>("n"), listId),
						Operator = (Restrict.OP)y.Value<int>("o"),
						Value = y.Value<JValue>("v").Value,
					}))));
		}
	}
}
