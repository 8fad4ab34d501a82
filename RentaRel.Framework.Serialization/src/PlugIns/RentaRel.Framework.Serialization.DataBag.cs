/*
 * Keeps objects in named queues: Store appends under a name, Load drains a whole queue as an
 * enumerator, LoadFirst takes items one at a time, and Contains reports how many are still
 * waiting.
 */
using System.Collections;
using System.Collections.Generic;

namespace RentaRel.Framework.Serialization.PlugIns {
	/// <summary>
	/// Holds objects passed through XmlSerializer inside PlugIns.
	/// </summary>
	public sealed class DataBag {
		Dictionary<string, List<object>> m_data = new Dictionary<string, List<object>>();

		public static string OnDeserializedCollectionName { get { return "OnDeserialized_EF573F70-CFEE-4BFB-ADC4-7CB336224DFB"; } }

		public void Store(string a_name, object a_value) {
			List<object> lst;
			if (m_data.TryGetValue(a_name, out lst)) {
				lst.Add(a_value);
			} else {
				lst = new List<object> { a_value };
				m_data.Add(a_name, lst);
			}
		}

		/// <summary>
		/// The name is removed, so a second Load for it yields an empty enumerator, as does a name
		/// that was never stored.
		/// </summary>
		public IEnumerator Load(string a_name) {
			List<object> lst;
			if (!m_data.TryGetValue(a_name, out lst)) {
				lst = new List<object>();
			} else {
				m_data.Remove(a_name);
			}
			return lst.GetEnumerator();
		}

		/// <summary>
		/// Returns null for an unknown name; a list that becomes empty is dropped, so Contains then
		/// reports 0.
		/// </summary>
		public object LoadFirst(string a_name) {
			object obj = null;
			List<object> lst;
			if (m_data.TryGetValue(a_name, out lst)) {
				obj = lst[0];
				lst.RemoveAt(0);
				if (lst.Count == 0) {
					m_data.Remove(a_name);
				}
			}
			return obj;
		}

		public int Contains(string a_name) {
			List<object> lst;
			if (m_data.TryGetValue(a_name, out lst)) {
				return lst.Count;
			}
			return 0;
		}
	}
}
