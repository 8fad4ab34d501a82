/*
 * Compares two XML element trees and reports the first difference found, and adds helpers to
 * label, locate and copy nodes. AreEqual checks attributes by name, then pairs child elements and
 * comments by position, recursing into element pairs and stopping at the first mismatch. It
 * returns a result holding both nodes and a formatted message, or null when nothing differs.
 * Positions in messages come from the actual tree and read as 0 unless that tree was loaded with
 * line info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace RentaRel.Framework.Environment.Configuration
{ 
	public static class XObjectExt
	{
		public class XmlComparisonResult
		{
			public readonly XObject Expected;
			public readonly XObject Actual;
			public readonly string Message;

			public XmlComparisonResult(XObject a_expected, XObject a_actual, string a_message, params object[] a_objects)
			{
				Expected = a_expected;
				Actual = a_actual;
				// With params, a call with no extra arguments passes an empty array rather than
				// null, so the message still goes through string.Format.
				Message = a_objects == null ? a_message : string.Format(a_message, a_objects);
			}
		}

		/// <summary>
		/// Gives an element's full name, a comment's text, or else the node's type name; AreEqual
		/// uses it for the first missing or extra child.
		/// </summary>
		public static string Describe(this XNode a_node)
		{
			var el = a_node as XElement;
			if (el != null)
				return el.Name.ToString();
			var com = a_node as XComment;
			if (com != null)
				return com.Value;
			return a_node.GetType().Name;
		}

		public static string GetPath(this XObject a_node)
		{
			if (a_node == null)
				return null;
			// Namespaces are dropped and no sibling index is added, so the path is not unique; any
			// node other than an attribute or element adds an empty segment.
			var name = a_node is XAttribute ? "@" + ((XAttribute)a_node).Name.LocalName : (a_node is XElement ? ((XElement)a_node).Name.LocalName : ""); 
			// Recurses up the parents, e.g. attribute id on item under root gives "" then "/root",
			// "/root/item", "/root/item/@id".
			return (a_node.Parent == null ? "" : GetPath(a_node.Parent)) + "/" + name;
		}

		public static XmlComparisonResult AreEqual(this XElement a_expected, XElement a_actual)
		{
			// Each matched actual attribute is removed from this map, so whatever is left after
			// the loop is missing from the actual element.
			var expAttribs = a_expected.Attributes().ToDictionary(a => a.Name);
			var extraAttribs = new List<XAttribute>();
			foreach (var actAttrib in a_actual.Attributes())
			{
				XAttribute expAttrib;
				var ln = (IXmlLineInfo)actAttrib;
				if (expAttribs.TryGetValue(actAttrib.Name, out expAttrib))
				{
					if (expAttrib.Value != actAttrib.Value)
						return new XmlComparisonResult(expAttrib, actAttrib, "Attribute @{0} at ({1}, {2}) should be '{3}' but is '{4}'",
							actAttrib.Name, ln.LineNumber, ln.LinePosition, expAttrib.Value, actAttrib.Value);
				}
				// Remove returns false only for a name the expected element lacks, which marks it
				// as extra.
				if (!expAttribs.Remove(actAttrib.Name))
					extraAttribs.Add(actAttrib);
			}
			var aln = (IXmlLineInfo)a_actual;
			if (expAttribs.Any())
				return new XmlComparisonResult(a_expected, a_actual, "Missing attributes in element {0} at ({1}, {2}): {3}", a_actual.Name, aln.LineNumber, aln.LinePosition, String.Join(", ", expAttribs.Select(a => a.Value.Name.LocalName).ToArray()));
			if (extraAttribs.Any())
				return new XmlComparisonResult(a_expected, a_actual, "Extra attributes in element {0} at ({1}, {2}): {3}", a_actual.Name, aln.LineNumber, aln.LinePosition, String.Join(", ", extraAttribs.Select(a => a.Name.LocalName).ToArray()));

			// Text, CDATA and processing-instruction nodes are skipped here; element text is
			// compared through Value below.
			Func<XNode, bool> onlyCommentsAndElements = n => n is XElement || n is XComment;
			var childsActual = a_actual.Nodes().Where(onlyCommentsAndElements).ToList();
			var childsExpected = a_expected.Nodes().Where(onlyCommentsAndElements).ToList();
			// Only the common prefix is compared pairwise; a difference in counts is reported
			// after the loop.
			for (int i = 0; i < Math.Min(childsActual.Count, childsExpected.Count); i++)
			{
				var expChild = childsExpected[i];
				var actChild = childsActual[i];
				var iln = (IXmlLineInfo)actChild;
				if (expChild.GetType() != actChild.GetType())
					return new XmlComparisonResult(expChild, actChild, "Node {0} at ({1}, {2}) should be {3}, not {4}", a_actual.Name, iln.LineNumber, iln.LinePosition, expChild.GetType().Name, actChild.GetType().Name);
				if (expChild is XComment)
				{
					var exp = expChild as XComment;
					var act = actChild as XComment;
					// Trimming makes surrounding whitespace in comments irrelevant.
					if (exp.Value.Trim() != act.Value.Trim())
						return new XmlComparisonResult(expChild, actChild, "Comment at ({1}, {2}) should be '{3}', not '{4}'", "", iln.LineNumber, iln.LinePosition, exp.Value, act.Value);
				}
				if (expChild is XElement)
				{
					var exp = expChild as XElement;
					var act = actChild as XElement;
					// Value joins all descendant text, so <a><b>x</b></a> against <a><b>y</b></a>
					// is reported at b's parent before the recursion reaches b.
					if (exp.Value.Trim() != act.Value.Trim())
						return new XmlComparisonResult(expChild, actChild, "Element '{0}' at ({1}, {2}) should have inner text of '{3}', not '{4}'", act.Name, iln.LineNumber, iln.LinePosition, exp.Value, act.Value);
					var compRes = AreEqual(exp, act);
					if (compRes != null)
						return compRes;
				}
			}
			// E.g. 3 expected and 1 actual children gives "Missing 2" and describes expected child
			// index 1.
			if (childsActual.Count < childsExpected.Count)
				return new XmlComparisonResult(a_expected, a_actual, "Missing {0} children of {1} starting at ({2}, {3}), first one: {4}", childsExpected.Count - childsActual.Count, a_actual.Name, aln.LineNumber, aln.LinePosition, childsExpected[childsActual.Count].Describe());
			if (childsActual.Count > childsExpected.Count)
				return new XmlComparisonResult(a_expected, a_actual, "Extra {0} children of {1} starting at ({2}, {3}), first one: {4}", -childsExpected.Count + childsActual.Count, a_actual.Name, aln.LineNumber, aln.LinePosition, childsActual[childsExpected.Count].Describe());
			return null;
		}

		public static XNode ShallowClone(this XNode a_xnode)
		{
			if (a_xnode is XComment)
				return new XComment(((XComment)a_xnode).Value);
			// A CDATA node also matches here and comes back as plain text.
			if (a_xnode is XText)
				return new XText(((XText)a_xnode).Value);
			// The copy constructor copies attributes and all descendants.
			if (a_xnode is XElement)
				return new XElement((XElement)a_xnode);
			if (a_xnode is XProcessingInstruction)
				return new XProcessingInstruction((XProcessingInstruction)a_xnode);
			throw new NotImplementedException("Cannot clone: " + a_xnode.GetType().FullName);
		}

		public static bool IsNullOrWhitespace(this string a_str)
		{
			// True for null, empty, or text made only of whitespace.
			return String.IsNullOrEmpty(a_str) || a_str.All(char.IsWhiteSpace);
		}
	}
}
