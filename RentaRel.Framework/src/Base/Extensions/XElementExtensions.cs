using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RentaRel.Framework.Base.Extensions
{
	/// <summary>
	/// Merging one XML tree into another and taking a merged tree back out.
	/// </summary>
	/// <remarks>
	/// Two elements stand for the same node when they have the same name and, if the second one has
	/// attributes, the first one carries its first attribute with the same value
	/// (e.g. <c>&lt;add key="a" value="1"/&gt;</c> and <c>&lt;add key="a" value="2"/&gt;</c>).
	/// </remarks>
	public static class XElementExtensions
	{
		/// <summary>
		/// Merges <paramref name="a_source"/> into <paramref name="a_target"/>: its attributes are set on the
		/// target, a child with no counterpart in the target is copied in, and a child with one is merged
		/// into it, by the action given for its name in <paramref name="a_nodeActions"/> (called with the
		/// target child and the source child) or else recursively. A source element holding only text
		/// replaces the text of the target.
		/// </summary>
		/// <returns>The target.</returns>
		public static XElement MergeWith(this XElement a_target, XElement a_source,
			IDictionary<XName, Action<XElement, XElement>> a_nodeActions)
		{
			foreach (var attribute in a_source.Attributes())
				a_target.SetAttributeValue(attribute.Name, attribute.Value);

			if (!a_source.HasElements && !a_source.IsEmpty)
				a_target.Value = a_source.Value;

			foreach (var sourceChild in a_source.Elements())
			{
				var targetChild = a_target.Elements(sourceChild.Name).FirstOrDefault(e => IsSameNode(e, sourceChild));
				if (targetChild == null)
				{
					a_target.Add(new XElement(sourceChild));
					continue;
				}

				Action<XElement, XElement> action;
				if (a_nodeActions != null && a_nodeActions.TryGetValue(sourceChild.Name, out action))
					action(targetChild, sourceChild);
				else
					targetChild.MergeWith(sourceChild, a_nodeActions);
			}

			return a_target;
		}

		/// <summary>
		/// Takes the nodes of <paramref name="a_removed"/> out of <paramref name="a_element"/>: a leaf is
		/// removed with its counterpart, an inner node is handled recursively and its counterpart is removed
		/// once it has no child elements left.
		/// </summary>
		/// <returns>The element, changed in place.</returns>
		public static XElement Except(this XElement a_element, XElement a_removed)
		{
			foreach (var removedChild in a_removed.Elements())
			{
				var child = a_element.Elements(removedChild.Name).FirstOrDefault(e => IsSameNode(e, removedChild));
				if (child == null)
					continue;

				if (removedChild.HasElements)
				{
					child.Except(removedChild);
					if (child.HasElements)
						continue;
				}
				child.Remove();
			}

			return a_element;
		}

		private static bool IsSameNode(XElement a_element, XElement a_other)
		{
			var key = a_other.FirstAttribute;
			return key == null || (string)a_element.Attribute(key.Name) == key.Value;
		}
	}
}
