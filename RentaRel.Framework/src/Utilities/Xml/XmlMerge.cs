/*
 * Merges one XML file into another and can take such a merge back out. MergeFile loads the source
 * as an element and the target as a document, applies MergeWith to the target root with the
 * per-name node actions, and saves back over the target path. RevertFile merges the matching files
 * into one element, applies Except between the source and that result, then applies Except to the
 * target root before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RentaRel.Framework.Base.Extensions;

namespace RentaRel.Framework.Utilities.Xml
{
	/// <summary>
	/// Scala pliki xml oraz wycofuje wcześniej scalone zmiany.
	/// </summary>
	public sealed class XmlMerge
	{
		/// <summary>
		/// Keyed by node name; handed to every MergeWith call in both MergeFile and RevertFile.
		/// </summary>
		private readonly IDictionary<XName, Action<XElement, XElement>> m_nodeActions;

		/// <summary>
		/// Tworzy obiekt z akcjami scalania dla poszczególnych nazw węzłów.
		/// </summary>
		public XmlMerge(IDictionary<XName, Action<XElement, XElement>> a_nodeActions)
		{
			m_nodeActions = a_nodeActions;
		}

		public void MergeFile(string a_sourcePath, string a_targetPath)
		{
			if(a_sourcePath == null)
				throw new ArgumentNullException("a_sourcePath");
			if(a_targetPath == null)
				throw new ArgumentNullException("a_targetPath");

			XElement sourceElement = GetElement(a_sourcePath);
			XDocument target = GetDocument(a_targetPath);

			target.Root.MergeWith(sourceElement, this.m_nodeActions);

			// Overwrites the file the target was loaded from.
			target.Save(a_targetPath);
		}

		public void RevertFile(string a_sourcePath, string a_targetPath, IEnumerable<string> a_matchingFiles)
		{
			XElement sourceElement = GetElement(a_sourcePath);
			XDocument target = GetDocument(a_targetPath);

			// Folding starts from an empty element with the source root's name. With no matching
			// files, Except therefore runs against that empty element.
			XElement prevElement = a_matchingFiles
				.Select(f => GetElement(f))
				.Aggregate(new XElement(sourceElement.Name),
				(left, right) => left.MergeWith(right, this.m_nodeActions));

			XElement newElement = sourceElement.Except(prevElement);

			target.Root.Except(newElement);

			target.Save(a_targetPath);
		}

		private static XElement GetElement(string a_path)
		{
			return XElement.Load(a_path);
		}

		private static XDocument GetDocument(string a_path)
		{
			return XDocument.Load(a_path);
		}
	}
}
