using System.Text;
using System.Xml;
using System;

namespace RentaRel.Framework.Utilities.Xml
{
	/// <summary>
	/// Klasa do porównywania XmlDocumentów.
	/// </summary>
	public class XmlComparer
	{
		#region Public constants

		/// <summary>
		/// Compare writes this attribute, with one of the three values below, into the compared
		/// documents themselves; callers read the result from these markers.
		/// </summary>
		public const string DIFF_ATTRIBUTE = "DIFF_OPERATOR";
		public const string DIFF_ADDED = "ADDED";
		public const string DIFF_REMOVED = "REMOVED";
		public const string DIFF_CHANGED = "CHANGED";

		#endregion

		#region Public operations

		/// <summary>
		/// Porównu dwa XmlDocumenty.
		/// </summary>
		/// <param name="a_srcDoc">Xml szablonowy (źródłowy).</param>
		/// <param name="a_destDoc">Xml docelowy.</param>
		/// <exception cref="ArgumentNullException">
		/// </exception>
		public void Compare(XmlNode a_srcDoc, XmlNode a_destDoc)
		{
			this.Compare(a_srcDoc, a_destDoc, false);
		}

		/// <summary>
		/// Porównu dwa XmlDocumenty. Różnice oznaczane są w elementach atrybutem DIFF_OPERATOR.
		/// </summary>
		/// <param name="a_srcDoc">Xml szablonowy (źródłowy).</param>
		/// <param name="a_destDoc">Xml docelowy.</param>
		/// <param name="a_caseInSensitive">Czy nazwy elementów porównywać bez rozróżniania wielkości liter.</param>
		/// <exception cref="ArgumentNullException">
		/// </exception>
		public void Compare(XmlNode a_srcDoc, XmlNode a_destDoc, bool a_caseInSensitive)
		{
			if(a_srcDoc == null)
				throw new ArgumentNullException("a_srcDoc");
			if(a_destDoc == null)
				throw new ArgumentNullException("a_destDoc");

			// Only the children are compared and the two nodes passed in are never marked, so two
			// elements with different names can be given.
			this.CompareChildren(a_srcDoc.ChildNodes, a_destDoc.ChildNodes, a_caseInSensitive);
		}


		/// <summary>
		/// Porównu dwa XmlDocumenty. Zwraca true, jeśli nie znaleziono różnic.
		/// </summary>
		/// <param name="a_srcDoc">Xml szablonowy (źródłowy).</param>
		/// <param name="a_destDoc">Xml docelowy.</param>
		/// <exception cref="ArgumentNullException">
		/// </exception>
		public bool CompareSimple(XmlNode a_srcDoc, XmlNode a_destDoc)
		{
			if(a_srcDoc == null)
				throw new ArgumentNullException("a_srcDoc");
			if(a_destDoc == null)
				throw new ArgumentNullException("a_destDoc");
			return this.CompareChildrenSimple(a_srcDoc.ChildNodes, a_destDoc.ChildNodes);
		}
		#endregion

		#region Privates

		#region CompareChildren

		/// <summary>
		/// Porównuje dzieci elementu Xmla.
		/// </summary>
		private void CompareChildren(XmlNodeList a_srcList, XmlNodeList a_destList, bool a_caseInsensitive)
		{
			// Children are paired by position, not by name. Walking to the longer count marks the
			// tail of the longer list: with 3 source and 5 target elements, the target elements at
			// positions 3 and 4 get ADDED.
			int length = (a_srcList.Count > a_destList.Count) ? a_srcList.Count : a_destList.Count;

			for(int i = 0; i < length; i++)
			{
				// Text, comment and other non-element children become null here and are never
				// marked; an element facing one of them is marked as removed or added.
				XmlElement srcElem = i < a_srcList.Count ? a_srcList[i] as XmlElement : null;
				XmlElement destElem = i < a_destList.Count ? a_destList[i] as XmlElement : null;

				if (srcElem != null && destElem != null)
				{
					// Different names at one position count as a removal plus an addition, and the
					// children of such a pair are not compared.
					if (String.Compare(srcElem.Name, destElem.Name, a_caseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) != 0)
					{
						AddDiffOperator(srcElem, DIFF_REMOVED);
						AddDiffOperator(destElem, DIFF_ADDED);
					}
					else
					{
						this.CompareChildren(srcElem.ChildNodes, destElem.ChildNodes, a_caseInsensitive);
						CompareElement(srcElem, destElem);
					}
				}
				else if (srcElem != null)
				{
					AddDiffOperator(srcElem, DIFF_REMOVED);
				}
				else if (destElem != null)
				{
					AddDiffOperator(destElem, DIFF_ADDED);
				}
			}
		}

		/// <summary>
		/// Porównuje dzieci elementu Xmla.
		/// </summary>
		private bool CompareChildrenSimple(XmlNodeList a_srcList, XmlNodeList a_destList)
		{
			// The counts include text, comment and whitespace nodes, so matching element lists
			// that differ in such nodes give false.
			if(a_srcList.Count != a_destList.Count)
				return false;

			for(int i = 0; i < a_srcList.Count; i++)
			{
				XmlElement srcElem = a_srcList[i] as XmlElement;
				XmlElement destElem = a_destList[i] as XmlElement;

				if(srcElem != null && destElem != null)
				{
					// Names are always compared case-sensitively here; CompareSimple has no case
					// option.
					if(srcElem.Name != destElem.Name)
						return false;

					if(!CompareElementSimple(srcElem,destElem))
						return false;

					if(!CompareChildrenSimple(srcElem.ChildNodes, destElem.ChildNodes))
						return false;
				}
				else if(srcElem == null && destElem != null || srcElem != null && destElem == null)
				{
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Porównuje wartość tekstową i atrybuty elementów; przy różnicy oznacza oba elementy jako zmienione.
		/// </summary>
		private static void CompareElement(XmlElement a_srcNode, XmlElement a_destNode)
		{
			bool equals = true;

			//compare values
			XmlText srcText = a_srcNode.FirstChild as XmlText;
			XmlText destText = a_destNode.FirstChild as XmlText;

			// Only the first child node counts as the value. Text after a child element or in a
			// later text node is ignored, and an element whose first child is an element has no
			// value.
			if(srcText != null && destText != null)
			{
				if(String.Compare(srcText.Value,destText.Value, StringComparison.Ordinal) != 0)
					equals = false;
			}
			else if(srcText != null && destText == null || srcText == null && destText != null)
				equals = false;

			//compare attributes
			if(equals)
			{
				// Attributes are compared as one string in document order, e.g. a="1" b="2" gives
				// "a=1;b=2;", so the same attributes in another order count as a change. A marker
				// left by an earlier Compare is part of this string.
				string srcAttribs = GetAllAttributes(a_srcNode);
				string destAttribs = GetAllAttributes(a_destNode);

				if(String.Compare(srcAttribs,destAttribs, StringComparison.Ordinal) != 0)
					equals = false;
			}

			if(!equals)
			{
				AddDiffOperator(a_srcNode, DIFF_CHANGED);
				AddDiffOperator(a_destNode, DIFF_CHANGED);
			}
		}

		/// <summary>
		/// Porównuje wartość tekstową i atrybuty elementów.
		/// </summary>
		private static bool CompareElementSimple(XmlElement a_srcNode, XmlElement a_destNode)
		{
			//compare values
			XmlText srcText = a_srcNode.FirstChild as XmlText;
			XmlText destText = a_destNode.FirstChild as XmlText;

			// Unlike CompareElement, text present on one side only is not a difference here; only
			// two differing texts are.
			if(srcText != null && destText != null && String.Compare(srcText.Value, destText.Value, StringComparison.Ordinal) != 0)
				return false;

			string srcAttribs = GetAllAttributes(a_srcNode);
			string destAttribs = GetAllAttributes(a_destNode);

			if(String.Compare(srcAttribs, destAttribs, StringComparison.Ordinal) != 0)
				return false;

			return true;
		}

		/// <summary>
		/// Gets all attributes as a concateneted string.
		/// </summary>
		private static string GetAllAttributes(XmlElement a_element)
		{
			StringBuilder builder;
			string result;
			if(a_element.Attributes == null)
			{
				result = String.Empty;
			}
			else
			{
				builder = new StringBuilder();	
				foreach(XmlAttribute attrib in a_element.Attributes)
					builder.AppendFormat("{0}={1};",attrib.Name,attrib.Value);

				result = builder.ToString();
			}

			return result;
		}


		/// <summary>
		/// Dodaje do węzła atrybut z rodzajem różnicy.
		/// </summary>
		private static void AddDiffOperator(XmlNode a_node, string a_operName)
		{
			// The marker has no namespace and is created by the node's own document so it can be
			// attached there; SetNamedItem replaces an existing marker, so the last mark wins.
			XmlNode node = a_node.OwnerDocument.CreateNode(XmlNodeType.Attribute, DIFF_ATTRIBUTE, String.Empty);
			node.Value = a_operName;

			a_node.Attributes.SetNamedItem(node);
		}

		#endregion

		#endregion
	}
}
