/*
 * Supplies the data for a dictionary-backed list or tree control. The constructor loads a
 * dictionary structure through the provider's loader and finds one main collection twice: once
 * with the plain lookup and once with the lookup that also returns inactive objects. List mode
 * reads the elements, categories or views of that collection (or of a selected view inside it).
 * Tree mode reads one level of direct children at a time and records in a hashtable whether each
 * category or view has children, which GetCollectionHasChildren reads afterwards, so that call
 * only returns true after a tree-mode fill. Selected values are paths of ids joined by "|":
 * FindDicObjectPathById builds them, and GetDicObjectIdFromPath and IsDicObjectOnPath parse them.
 * When ForceObjects is set, ForcedObjects replaces the collection's contents as the source in
 * every fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using RentaRel.BusinessPlatform.Common.Web.Resources.Lang;
using RentaRel.Framework.Dictionaries;
using RentaRel.Framework.Dictionaries.Containers;
using RentaRel.Framework.Dictionaries.Enums;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
	public class DictionaryControlDataAccess
	{
		/// <summary>
		/// When true, each fill reads its objects from ForcedObjects, filtered by kind with OfType,
		/// instead of enumerating the collection. The collection must still be found, because every
		/// fill returns early or is skipped when its collection is null.
		/// </summary>
		public bool ForceObjects { get; set; }
		/// <summary>
		/// Starts as an empty list in the constructor. Callers fill it themselves, since the setter
		/// is protected.
		/// </summary>
		public IList<IDictionaryObject> ForcedObjects { get; protected set; }

		/// <summary>
		/// Separates ids in a selection path. Splitting uses only its first character, so it must
		/// stay a single character.
		/// </summary>
		private const string PATHSEPARATOR = "|";
		private const string M_DPDICTIONARYPROVIDER = "m_dpDictionaryProvider";
		private readonly IDictionaryStructure m_dsDicStructure;
		private readonly IDictionaryCollection m_dcMainCollection;
		/// <summary>
		/// Used to resolve stored selections and selected tree branches, so an inactive object on
		/// the selection path can still be found and shown.
		/// </summary>
		private readonly IDictionaryCollection m_dcMainCollectionWithInactive;
		private readonly DictionaryProvider m_dpDictionaryProvider;
		/// <summary>
		/// Maps a collection id to a boxed bool, written by AddCollectionChildData during tree
		/// fills. It is never cleared, so results from earlier fills on the same instance stay
		/// readable.
		/// </summary>
		private readonly Hashtable m_htCollection2HasChildren;

		/// <summary>
		/// Throws ConfigurationErrorsException when no provider instance is returned and
		/// InvalidOperationException when the structure cannot be loaded. A collection id that is
		/// not found only leaves the collection fields null, and the public methods then return
		/// empty results instead of throwing.
		/// </summary>
		public DictionaryControlDataAccess(Guid a_gDicStructure, Guid a_gDicCollection)
		{
			m_dpDictionaryProvider = RentaRel.Framework.ObjectBuilder.GetInstance<DictionaryProvider>();
			if (m_dpDictionaryProvider == null)
			{
				var strMessage = string.Format(CommonWeb.BladTechnicznyNieMoznaZainicjowacObiektu0, M_DPDICTIONARYPROVIDER);
				throw new ConfigurationErrorsException(strMessage);
			}
			// Must run after the provider is set, because GetDictionaryStructure asks
			// m_dpDictionaryProvider for its loader.
			m_dsDicStructure = GetDictionaryStructure(a_gDicStructure);
			if (m_dsDicStructure == null)
			{
				var strMessage = string.Format(CommonWeb.NieMoznaZaladowacStrukturySlownikowejOIdentyfikatorze0, a_gDicStructure);
				throw new InvalidOperationException(strMessage);
			}

			m_dcMainCollection = m_dsDicStructure.FindCollection(a_gDicCollection);
			m_dcMainCollectionWithInactive = m_dsDicStructure.FindCollectionWithInactive(a_gDicCollection);
			m_htCollection2HasChildren = new Hashtable();
			ForcedObjects = new List<IDictionaryObject>();
		}

		/// <summary>
		/// Returns an empty list when the main collection, or the requested view within it, is not
		/// found. Guid.Empty as the view id means the main collection itself. The view is searched
		/// for recursively (second argument true), and a_getInactiveId is passed through to choose
		/// the collection overloads that take an extra id.
		/// </summary>
		public List<KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>> GetDictionaryObjectsForListMode(Guid a_gSelectedView, DictionaryCollectionDisplayMode a_dicCollectionDisplayMode, DictionaryControlObjectType a_dicComboBoxDisplayedObjectType, DictionaryObjectDisplayParam a_dicObjectDisplayParam, String a_strAttribute, SortType a_sortType, Guid? a_getInactiveId = null)
		{
			var lstObjects = new List<KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>>();
			if (m_dcMainCollection != null)
			{
				IDictionaryCollection dcMainCollection = null;
				if (a_gSelectedView != Guid.Empty)
				{
					dcMainCollection = m_dcMainCollection.FindView(a_gSelectedView, true);
				}
				else
				{
					dcMainCollection = m_dcMainCollection;
				}
				if (dcMainCollection != null)
				{
					if (dcMainCollection is IDictionaryView && a_sortType == SortType.SortedByIndex)
					{
						//Only Sorted by Name
						a_sortType = SortType.Normal;
					}
					// At this point a view never carries SortedByIndex further. Any other sort
					// type is passed through unchanged.
					FillCollectionForListMode(dcMainCollection, lstObjects, a_dicCollectionDisplayMode, a_dicComboBoxDisplayedObjectType, a_dicObjectDisplayParam, a_strAttribute, a_sortType, a_getInactiveId);
				}
			}
			return lstObjects;
		}

		/// <summary>
		/// Returns only the direct children of one collection, so a tree is built by calling this
		/// once per expanded node. Guid.Empty means the main collection.
		/// </summary>
		public List<KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>> GetCollectionObjectsForTreeMode(Guid a_gCollectionId, DictionaryObjectDisplayParam a_dicObjectDisplayParam, String a_strAttribute, String a_strSelectedValuePath, SortType a_sortType)
		{
			var lstObjects = new List<KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>>();
			IDictionaryCollection dcCollection = null;
			if (a_gCollectionId == Guid.Empty)
			{
				// A non-empty selection path switches the lookup to the inactive-including
				// variant, so the branch that holds the selected value can be rendered.
				dcCollection = String.IsNullOrEmpty(a_strSelectedValuePath) ? m_dcMainCollection : m_dcMainCollectionWithInactive;
			}
			else
			{
				// Example: for path "A|B|C" and collection id B, the text of B is found in the
				// path, so B is loaded with its inactive objects. Otherwise the plain lookup is
				// used.
				dcCollection = IsDicObjectOnPath(a_gCollectionId, a_strSelectedValuePath) ? m_dsDicStructure.FindCollectionWithInactive(a_gCollectionId) : m_dsDicStructure.FindCollection(a_gCollectionId);
			}
			if (dcCollection != null)
			{
				if (dcCollection is IDictionaryView && a_sortType == SortType.SortedByIndex)
				{
					//Only Sorted by Name
					a_sortType = SortType.Normal;
				}
				FillCollectionForTreeMode(dcCollection, lstObjects, a_dicObjectDisplayParam, a_strAttribute, a_strSelectedValuePath, a_sortType);
			}
			return lstObjects;
		}

		/// <summary>
		/// Resolves a stored id through the inactive-including variants, so a value that points to
		/// a deactivated object still resolves. Only TreeNav mode searches nested children; the
		/// other modes look only at direct members.
		/// </summary>
		public IDictionaryObject GetDictionaryObject(Guid a_gSelectedView, DictionaryCollectionDisplayMode a_dicCollectionDisplayMode, Guid a_gObjectId)
		{
			IDictionaryObject dicObject = null;
			if (m_dcMainCollectionWithInactive != null)
			{
				IDictionaryCollection dcMainCollection = null;
				if (a_gSelectedView != Guid.Empty)
				{
					dcMainCollection = m_dcMainCollectionWithInactive.FindViewWithInactive(a_gSelectedView, true);
				}
				else
				{
					dcMainCollection = m_dcMainCollectionWithInactive;
				}
				if (dcMainCollection != null)
				{
					bool bSearchObjectInChildren = a_dicCollectionDisplayMode == DictionaryCollectionDisplayMode.TreeNav;
					// Returns null when the view or the object is not found.
					dicObject = dcMainCollection.FindObjectWithInactive(a_gObjectId, bSearchObjectInChildren);
				}
			}
			return dicObject;
		}

		/// <summary>
		/// Example: object C in category B, which is in category A of the collection, gives
		/// "A|B|C", with each Guid in its default hyphenated form. When the view or object is not
		/// found, the result is an empty string rather than null.
		/// </summary>
		public String FindDicObjectPathById(Guid a_gSelectedView, DictionaryCollectionDisplayMode a_dicCollectionDisplayMode, Guid a_gObjectId)
		{
			Boolean bObjectFound = false;
			StringBuilder sb = null;
			IDictionaryCollection dcMainCollection = null;
			if (m_dcMainCollectionWithInactive != null)
			{
				if (a_gSelectedView != Guid.Empty)
				{
					dcMainCollection = m_dcMainCollectionWithInactive.FindViewWithInactive(a_gSelectedView, true);
				}
				else
				{
					dcMainCollection = m_dcMainCollectionWithInactive;
				}
				if (dcMainCollection != null)
				{
					bool bSearchObjectInChildren = a_dicCollectionDisplayMode == DictionaryCollectionDisplayMode.TreeNav;
					// This existence check uses the same recursion rule as GetDictionaryObject.
					// The path walk below runs only when the check succeeds, so a value that
					// cannot be resolved never produces a partial path.
					bObjectFound = dcMainCollection.FindObjectWithInactive(a_gObjectId, bSearchObjectInChildren) != null;
				}
			}
			if (bObjectFound)
			{
				var lstPath = new List<Guid>();
				// Fills the list top-down: the ids of the enclosing categories or views first, and
				// the object's own id last.
				FindDicObjectPathById(dcMainCollection, a_gObjectId, lstPath);
				foreach (var gDicObjectId in lstPath)
				{
					if (sb == null)
					{
						sb = new StringBuilder();
					}
					else
					{
						sb.Append(PATHSEPARATOR);
					}
					sb.Append(gDicObjectId);
				}
			}
			if (sb == null)
			{
				return String.Empty;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the last segment as a Guid, so "A|B|C" gives C, and a path with no separator is
		/// parsed whole. A null or empty path gives Guid.Empty. A segment that is not a Guid makes
		/// the Guid constructor throw FormatException.
		/// </summary>
		public static Guid GetDicObjectIdFromPath(String a_strPath)
		{
			var gDicObjectId = Guid.Empty;
			if (!String.IsNullOrEmpty(a_strPath))
			{
				if (a_strPath.Contains(PATHSEPARATOR))
				{
					var strDicArray = a_strPath.Split(PATHSEPARATOR[0]);
					gDicObjectId = new Guid(strDicArray[strDicArray.GetLength(0) - 1]);
				}
				else
				{
					gDicObjectId = new Guid(a_strPath);
				}
			}
			return gDicObjectId;
		}

		/// <summary>
		/// Returns false for any id that no tree fill has recorded yet.
		/// </summary>
		public Boolean GetCollectionHasChildren(Guid a_gCollectionId)
		{
			Boolean bHasChildren = false;
			if (m_htCollection2HasChildren.ContainsKey(a_gCollectionId))
			{
				bHasChildren = (Boolean)m_htCollection2HasChildren[a_gCollectionId];
			}
			return bHasChildren;
		}

		/// <summary>
		/// Returns null when the provider has no loader. The constructor turns that null into an
		/// exception.
		/// </summary>
		private IDictionaryStructure GetDictionaryStructure(Guid a_gDictionaryStructure)
		{
			IDictionaryStructure dicDictionaryStructure = null;
			IDictionaryLoader dlDictionaryLoader = m_dpDictionaryProvider.GetLoader();
			if (dlDictionaryLoader != null)
			{
				dicDictionaryStructure = dlDictionaryLoader.LoadStructure(a_gDictionaryStructure);
			}
			return dicDictionaryStructure;
		}

		/// <summary>
		/// Name and Description fall back to DisplayValue when they are empty. Attribute delegates
		/// to GetAttributeValue, which has its own fallback. A null object yields an empty string.
		/// </summary>
		private static String GetDicObjectParamValueToDisplay(DictionaryObjectDisplayParam a_dicObjectDisplayParam, IDictionaryObject a_dicObject, String a_strAttribute)
		{
			var strObjectParamValueToDisplay = String.Empty;
			if (a_dicObject != null)
			{
				switch (a_dicObjectDisplayParam)
				{
					case DictionaryObjectDisplayParam.Name:
						strObjectParamValueToDisplay = !String.IsNullOrEmpty(a_dicObject.Name)
								? a_dicObject.Name
								: a_dicObject.DisplayValue;
						break;
					case DictionaryObjectDisplayParam.Description:
						strObjectParamValueToDisplay = !String.IsNullOrEmpty(a_dicObject.Description)
								? a_dicObject.Description
								: a_dicObject.DisplayValue;
						break;
					case DictionaryObjectDisplayParam.Value:
						strObjectParamValueToDisplay = a_dicObject.DisplayValue;
						break;
					case DictionaryObjectDisplayParam.Attribute:
						strObjectParamValueToDisplay = GetAttributeValue(a_dicObject, a_strAttribute);
						break;
					default:
						strObjectParamValueToDisplay = a_dicObject.DisplayValue;
						break;
				}
			}
			return strObjectParamValueToDisplay;
		}

		/// <summary>
		/// Runs two passes over the attributes. The first pass matches the value of the
		/// DicPredefined.DII_DOT_NAME attribute of the attribute type, compared exactly and
		/// case-sensitively. Only if that pass finds nothing does the second pass compare the
		/// attribute type's Name without regard to case. A match whose value is empty, or no match
		/// at all, returns DisplayValue.
		/// </summary>
		private static String GetAttributeValue(IDictionaryObject a_dicObject, String a_strAttribute)
		{
			var bAttributeFound = false;
			var strAttributeValue = String.Empty;
			using (var itAttributeEnumerator = a_dicObject.GetAttributes())
			{
				while (itAttributeEnumerator.MoveNext())
				{
					var pAttribute = itAttributeEnumerator.Current;
					if (pAttribute != null)
					{
						var dicAttributeType = pAttribute.AttributeType.GetAttributeWithInactive(DicPredefined.DII_DOT_NAME);
						var strAttributeName = dicAttributeType?.AttributeValue as string;
						if (strAttributeName != null && strAttributeName == a_strAttribute)
						{
							strAttributeValue = pAttribute.ValueToString();
							// Setting this flag skips the second pass even when the matched value
							// is empty. In that case the method still ends with DisplayValue.
							bAttributeFound = true;
							break;
						}
					}
				}
			}
			//Jeżeli nie znaleziono atrybutu po polu wskazanym w DicPredefined.DII_DOT_NAME
			//Wyszukujemy po zawartości pola Name
			if (!bAttributeFound)
			{
				// Requests a new enumerator because the first one was exhausted and disposed.
				using (var itAttributeEnumerator = a_dicObject.GetAttributes())
				{
					while (itAttributeEnumerator.MoveNext())
					{
						var pAttribute = itAttributeEnumerator.Current;
						if (pAttribute != null)
						{
							if (String.Compare(pAttribute.AttributeType.Name, a_strAttribute, StringComparison.OrdinalIgnoreCase) == 0)
							{
								strAttributeValue = pAttribute.ValueToString();
								break;
							}
						}
					}
				}
			}
			if (!String.IsNullOrEmpty(strAttributeValue))
			{
				return strAttributeValue;
			}
			return a_dicObject.DisplayValue;
		}

		/// <summary>
		/// Appends entries of the form ((display text, id), kind) to a_lstObjects. Recursion into
		/// children happens only in TreeNav mode. When a_getInactiveId has a value, the collection
		/// overloads that take that id are used instead of the plain ones.
		/// </summary>
		private void FillCollectionForListMode(IDictionaryCollection a_dicCollection, List<KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>> a_lstObjects, DictionaryCollectionDisplayMode a_dicCollectionDisplayMode, DictionaryControlObjectType a_dicComboBoxDisplayedObjectType, DictionaryObjectDisplayParam a_dicObjectDisplayParam, String a_strAttribute, SortType a_sortType, Guid? a_getInactiveId)
		{
			if (a_dicCollection != null)
			{
				var bRecursiveSearch = (a_dicCollectionDisplayMode == DictionaryCollectionDisplayMode.TreeNav);
				var strObjectParamValueToDisplay = String.Empty;
				// A single requested kind is tagged with that kind directly. The All case mixes
				// three kinds, so those entries are tagged one by one in
				// PrepareDictionaryObjectList.
				if (a_dicComboBoxDisplayedObjectType != DictionaryControlObjectType.All)
				{
					IEnumerator itDictionaryObject = null;
					switch (a_dicComboBoxDisplayedObjectType)
					{
						case DictionaryControlObjectType.Element:
							if (ForceObjects)
							{
								itDictionaryObject = ForcedObjects.OfType<IDictionaryElement>().GetEnumerator();
							}
							else itDictionaryObject = a_getInactiveId.HasValue ? a_dicCollection.GetElements(bRecursiveSearch, a_getInactiveId.Value) : a_dicCollection.GetElements(bRecursiveSearch);
							break;
						case DictionaryControlObjectType.Category:
							if (ForceObjects)
							{
								itDictionaryObject = ForcedObjects.OfType<IDictionaryCategory>().GetEnumerator();
							}
							else itDictionaryObject = a_getInactiveId.HasValue ? a_dicCollection.GetCategories(bRecursiveSearch, a_getInactiveId.Value) : a_dicCollection.GetCategories(bRecursiveSearch);
							break;
						case DictionaryControlObjectType.View:
							if (ForceObjects)
							{
								itDictionaryObject = ForcedObjects.OfType<IDictionaryView>().GetEnumerator();
							}
							else itDictionaryObject = a_getInactiveId.HasValue ? a_dicCollection.GetViews(bRecursiveSearch, a_getInactiveId.Value) : a_dicCollection.GetViews(bRecursiveSearch);
							break;
					}
					// Index sorting needs all objects before any text is produced, so they are
					// first gathered into a DictionaryObjectList and sorted. If the kind matched
					// none of the cases, the enumerator stays null and nothing is added.
					if (a_sortType == SortType.SortedByIndex)
					{
						//Posortuj wynik (wszystko jeden rodzaj)
						var objectsList = new DictionaryObjectList<IDictionaryObject>();
						if (itDictionaryObject != null)
						{
							while (itDictionaryObject.MoveNext())
							{
								var pDictionaryObject = itDictionaryObject.Current as IDictionaryObject;
								if (pDictionaryObject != null)
								{
									objectsList.Add(pDictionaryObject);
								}
							}
						}
						objectsList.SortDictionaryObjects();
						foreach (var pDictionaryObject in objectsList)
						{
							strObjectParamValueToDisplay = GetDicObjectParamValueToDisplay(a_dicObjectDisplayParam, pDictionaryObject, a_strAttribute);
							a_lstObjects.Add(new KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>(new KeyValuePair<String, Guid>(strObjectParamValueToDisplay, pDictionaryObject.Id), a_dicComboBoxDisplayedObjectType));
						}

					}
					//Normalny wynik
					else
					{
						// Normal and SortedByName both add entries in enumeration order.
						// SortedByName is applied later, to the finished list.
						if (itDictionaryObject != null)
						{
							while (itDictionaryObject.MoveNext())
							{
								var pDictionaryObject = itDictionaryObject.Current as IDictionaryObject;
								if (pDictionaryObject != null)
								{
									strObjectParamValueToDisplay = GetDicObjectParamValueToDisplay(a_dicObjectDisplayParam, pDictionaryObject, a_strAttribute);
									a_lstObjects.Add(new KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>(new KeyValuePair<String, Guid>(strObjectParamValueToDisplay, pDictionaryObject.Id), a_dicComboBoxDisplayedObjectType));
								}
							}
						}
					}
				}
				else
				{
					//Single lista obiektów {Element, Category, View}
					var objectsList = new DictionaryObjectList<IDictionaryObject>();
					// Elements are appended first, then categories, then views. Without sorting,
					// the output keeps that grouped order.
					using (var itDictionaryElement = ForceObjects ? ForcedObjects.OfType<IDictionaryElement>().GetEnumerator() : (a_getInactiveId.HasValue ? a_dicCollection.GetElements(bRecursiveSearch, a_getInactiveId.Value) : a_dicCollection.GetElements(bRecursiveSearch)))
					{
						while (itDictionaryElement.MoveNext())
						{
							if (itDictionaryElement.Current != null)
							{
								objectsList.Add(itDictionaryElement.Current);
							}
						}
					}
					using (var itDictionaryCategory = ForceObjects ? ForcedObjects.OfType<IDictionaryCategory>().GetEnumerator() : (a_getInactiveId.HasValue ? a_dicCollection.GetCategories(bRecursiveSearch, a_getInactiveId.Value) : a_dicCollection.GetCategories(bRecursiveSearch)))
					{
						while (itDictionaryCategory.MoveNext())
						{
							if (itDictionaryCategory.Current != null)
							{
								objectsList.Add(itDictionaryCategory.Current);
							}
						}
					}
					using (var itDictionaryView = ForceObjects ? ForcedObjects.OfType<IDictionaryView>().GetEnumerator() : (a_getInactiveId.HasValue ? a_dicCollection.GetViews(bRecursiveSearch, a_getInactiveId.Value) : a_dicCollection.GetViews(bRecursiveSearch)))
					{
						while (itDictionaryView.MoveNext())
						{
							if (itDictionaryView.Current != null)
							{
								objectsList.Add(itDictionaryView.Current);
							}
						}
					}

					PrepareDictionaryObjectList(a_lstObjects, a_dicObjectDisplayParam, a_strAttribute, a_sortType, objectsList);
				}

				// Runs after either branch and sorts the whole list by display text, so any
				// grouping by kind is lost.
				if (a_sortType == SortType.SortedByName)
				{
					SortByName(a_lstObjects);
				}
			}
		}

		/// <summary>
		/// Orders entries by display text, with null texts first. string.CompareTo uses the current
		/// culture. List.Sort is not stable, so entries with equal text may change their relative
		/// order.
		/// </summary>
		private static void SortByName(List<KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>> a_lstObjects)
		{
			a_lstObjects.Sort((x, y) =>
			{
				if (x.Key.Key == null)
				{
					return y.Key.Key == null ? 0 : (-1);
				}
				if (y.Key.Key == null)
				{
					return 1;
				}
				return x.Key.Key.CompareTo(y.Key.Key);
			});
		}


		/// <summary>
		/// Tags each entry by its runtime type, testing View, then Category, then Element. The
		/// first match wins, and objects that match none of the three are dropped. Name sorting is
		/// left to the caller.
		/// </summary>
		private static void PrepareDictionaryObjectList(List<KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>> a_lstObjects, DictionaryObjectDisplayParam a_dicObjectDisplayParam, String a_strAttribute, SortType a_sortType, DictionaryObjectList<IDictionaryObject> a_dictionaryObjects)
		{
			if (a_sortType == SortType.SortedByIndex)
			{
				a_dictionaryObjects.SortDictionaryObjects();
			}

			foreach (var pDictionaryObject in a_dictionaryObjects)
			{
				var strObjectParamValueToDisplay = GetDicObjectParamValueToDisplay(a_dicObjectDisplayParam, pDictionaryObject, a_strAttribute);
				if (pDictionaryObject is IDictionaryView)
				{
					a_lstObjects.Add(new KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>(new KeyValuePair<String, Guid>(strObjectParamValueToDisplay, pDictionaryObject.Id), DictionaryControlObjectType.View));
				}
				else if (pDictionaryObject is IDictionaryCategory)
				{
					a_lstObjects.Add(new KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>(new KeyValuePair<String, Guid>(strObjectParamValueToDisplay, pDictionaryObject.Id), DictionaryControlObjectType.Category));
				}
				else if (pDictionaryObject is IDictionaryElement)
				{
					a_lstObjects.Add(new KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>(new KeyValuePair<String, Guid>(strObjectParamValueToDisplay, pDictionaryObject.Id), DictionaryControlObjectType.Element));
				}
			}
		}

		/// <summary>
		/// Lists only direct children (the false argument) and keeps an object either when the
		/// collection is found by the plain structure lookup and the object is active, or when the
		/// object's id appears in the selection path. Inactive objects on the selected branch
		/// therefore stay visible.
		/// </summary>
		private void FillCollectionForTreeMode(IDictionaryCollection a_dcCollection, List<KeyValuePair<KeyValuePair<String, Guid>, DictionaryControlObjectType>> a_lstObjects, DictionaryObjectDisplayParam a_dicObjectDisplayParam, String a_strAttribute, String a_strSelectedValuePath, SortType a_sortType)
		{
			// False when the plain lookup, the one GetCollectionObjectsForTreeMode uses without a
			// selection path, does not find this collection. In that case only objects on the
			// selection path pass the filters below.
			var bCollocationIsInStructure = m_dsDicStructure.FindCollection(a_dcCollection.Id) != null;

			var objects = new DictionaryObjectList<IDictionaryObject>();

			using (var itDicObjectEnumerator = ForceObjects ? ForcedObjects.OfType<IDictionaryElement>().GetEnumerator() : a_dcCollection.GetElementsWithInactive(false))
			{
				while (itDicObjectEnumerator.MoveNext())
				{
					var pDicObject = itDicObjectEnumerator.Current;
					if (pDicObject != null)
					{
						// && binds tighter than ||, so an object on the path is kept whatever its
						// active state or its collection's lookup result.
						if (bCollocationIsInStructure && pDicObject.CheckIsActive() || IsDicObjectOnPath(pDicObject.Id, a_strSelectedValuePath))
						{
							objects.Add(pDicObject);

						}
					}
				}
			}

			using (var itDicObjectEnumerator = ForceObjects ? ForcedObjects.OfType<IDictionaryCategory>().GetEnumerator() : a_dcCollection.GetCategoriesWithInactive(false))
			{
				while (itDicObjectEnumerator.MoveNext())
				{
					var pDicObject = itDicObjectEnumerator.Current;
					if (pDicObject != null)
					{
						if (bCollocationIsInStructure && pDicObject.CheckIsActive() ||
							IsDicObjectOnPath(pDicObject.Id, a_strSelectedValuePath))
						{
							objects.Add(pDicObject);
							// Only categories and views can hold children, so only they get an
							// entry in the has-children table.
							AddCollectionChildData(bCollocationIsInStructure, pDicObject, a_strSelectedValuePath);

						}
					}
				}
			}

			using (var itDicObjectEnumerator = ForceObjects ? ForcedObjects.OfType<IDictionaryView>().GetEnumerator() : a_dcCollection.GetViewsWithInactive(false))
			{
				while (itDicObjectEnumerator.MoveNext())
				{
					var pDicObject = itDicObjectEnumerator.Current;
					if (pDicObject != null)
					{
						if (bCollocationIsInStructure && pDicObject.CheckIsActive() ||
							IsDicObjectOnPath(pDicObject.Id, a_strSelectedValuePath))
						{
							objects.Add(pDicObject);
							AddCollectionChildData(bCollocationIsInStructure, pDicObject, a_strSelectedValuePath);

						}
					}
				}
			}
			PrepareDictionaryObjectList(a_lstObjects, a_dicObjectDisplayParam, a_strAttribute, a_sortType, objects);
			// Index sorting already happened inside PrepareDictionaryObjectList. Only name sorting
			// is left to do here.
			if (a_sortType == SortType.SortedByName)
			{
				SortByName(a_lstObjects);
			}
		}

		/// <summary>
		/// Walks depth-first. When the id is a direct member, the method appends it and stops.
		/// Otherwise it descends into the first category, and only after that the first view, whose
		/// subtree contains the id, appending that container's id before recursing. If several
		/// containers match, the first category found decides the path.
		/// </summary>
		private void FindDicObjectPathById(IDictionaryCollection a_DicCollection, Guid a_gObjectId, ICollection<Guid> a_lstPath)
		{
			if (a_DicCollection.FindObjectWithInactive(a_gObjectId, false) != null)
			{
				a_lstPath.Add(a_gObjectId);
				return;
			}
			using (var itDictionaryCategory = a_DicCollection.GetCategoriesWithInactive(false))
			{
				while (itDictionaryCategory.MoveNext())
				{
					if (itDictionaryCategory.Current.FindObjectWithInactive(a_gObjectId, true) != null)
					{
						a_lstPath.Add(itDictionaryCategory.Current.Id);
						FindDicObjectPathById(itDictionaryCategory.Current, a_gObjectId, a_lstPath);
						return;
					}
				}
			}
			using (var itDictionaryView = a_DicCollection.GetViewsWithInactive(false))
			{
				while (itDictionaryView.MoveNext())
				{
					if (itDictionaryView.Current.FindObjectWithInactive(a_gObjectId, true) != null)
					{
						a_lstPath.Add(itDictionaryView.Current.Id);
						FindDicObjectPathById(itDictionaryView.Current, a_gObjectId, a_lstPath);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Does a case-insensitive substring search for the Guid's default string form anywhere in
		/// the path, without looking at separators. An empty path or Guid.Empty gives false.
		/// </summary>
		private static Boolean IsDicObjectOnPath(Guid a_gDicObjectId, String a_strPath)
		{
			var bResult = false;
			if (!String.IsNullOrEmpty(a_strPath) && a_gDicObjectId != Guid.Empty)
			{
				bResult = a_strPath.ToUpper(CultureInfo.CurrentCulture).Contains(a_gDicObjectId.ToString().ToUpper(CultureInfo.CurrentCulture));
			}
			return bResult;
		}

		/// <summary>
		/// Marks a collection as having children when its parent passed the structure check, it is
		/// active itself and it has at least one direct object. It is also marked when it is an
		/// ancestor of the selected value, so the tree can expand down to an inactive selection.
		/// </summary>
		private void AddCollectionChildData(Boolean a_bParentCollectionIsActive, IDictionaryCollection a_dcCollection, String a_strSelectedValuePath)
		{
			if (a_dcCollection != null)
			{
				using (var itDicObjectEnumerator = a_dcCollection.GetObjects(false))
				{
					var bCollectionHasActiveChildObject = a_bParentCollectionIsActive && a_dcCollection.CheckIsActive() && itDicObjectEnumerator.MoveNext();

					var bCollectionIsParentOfSelectedObject = false;
					// Excludes the selected node itself. Example: for path "A|B|C", B is on the
					// path and is not the last id, so it is marked; C is marked only when it has
					// active children.
					if (!bCollectionHasActiveChildObject && GetDicObjectIdFromPath(a_strSelectedValuePath) != a_dcCollection.Id)
					{
						bCollectionIsParentOfSelectedObject = IsDicObjectOnPath(a_dcCollection.Id, a_strSelectedValuePath);
					}

					m_htCollection2HasChildren[a_dcCollection.Id] = bCollectionHasActiveChildObject || bCollectionIsParentOfSelectedObject;
				}
			}
		}
	}
}
