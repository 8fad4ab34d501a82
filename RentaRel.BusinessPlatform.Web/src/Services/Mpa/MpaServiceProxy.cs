/*
 * Looks up address data in a remote address registry through a service client and reshapes the
 * answers into ElementMpa and MpaObject lists for the web layer. Each public method creates its
 * own client through CreateClientPoa, opens it, and calls GetElementsForZip, GetHints or
 * GetStructUp. On an exception it logs, aborts a faulted client and returns an empty or default
 * result. GetElementByInputValue builds on the other methods: it tries GetElementsFromZipCode
 * first, and otherwise pages through name hints and fetches the parent chain through
 * GetStructUpMpaFilter. The private helpers build PoaInfo parents and paged
 * PoaChildrenQueryParams, and split comma-separated registry paths into per-level objects whose
 * Path strings start at "0" and are joined with ';'. The class has no fields, so no state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using RentaRel.BusinessPlatform.Common.MPA.Service;
using RentaRel.BusinessPlatform.Common.MPA.Service.Enum;
using RentaRel.BusinessPlatform.Common.MPA.Service.Model;
using RentaRel.BusinessPlatform.Common.MPA.Service.Utils;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy;
using RentaRel.BusinessPlatform.Web.Resources.Lang;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Web.Services.Mpa
{
    /// <summary>
    /// The JsonMethod names on the methods below need not match the C# method names. For example,
    /// GetElementByFilter is declared under the name GetElementByTypeFilter.
    /// </summary>
    [JsonService(Namespace = "RentaRel.BusinessPlatform.Web.Services.Mpa", Name = "MpaServiceProxy")]
    public class MpaServiceProxy
    {
        /// <summary>
        /// Returns one ElementMpa per address level found for the zip code, in the order the levels
        /// first appear in the registry answer. Any exception, including a failed id conversion
        /// inside PrapareFiltrZipCode, gives an empty list.
        /// </summary>
        [JsonMethod(Name = "GetElementsFromZipCode")]
        public List<ElementMpa> GetElementsFromZipCode(string m_zipCode)
        {
            var parentPathElem = new List<ElementMpa>();
            // Cleared in the catch, and checked after the using block has disposed the client.
            bool success = true;
            // The using block disposes the client after the try or catch has finished with it, so
            // every path out of the method releases it.
            using (var client = CreateClientPoa())
            {
                try
                {
                    // The client must be opened before the first call. A failure to connect is
                    // caught below like any other error.
                    client.Open();
                    // The zip code is normalised by FormatZipCode before it is sent. The returned
                    // array is still used after the client is closed on the next line.
                    var poaEntityArray = client.GetElementsForZip(FormatterMpa.FormatZipCode(m_zipCode));
                    // The client is closed as soon as the only remote call returns, so the rest of
                    // the work is local. The catch reads State, so it does not close the client a
                    // second time.
                    client.Close();
                    // Each zip entry is split into an id path and a name path. The trailing comma
                    // is trimmed from the id path, and the entry's own name is appended to the
                    // name path, so both lists line up level by level.
                    var splitPath =
                        poaEntityArray.Select(
                            item => new ElementsForZip
                            {
                                SplitPath = item.Path.TrimEnd(',').Split(',').ToList(),
                                SplitNamePath = (item.NamePath + ", " + item.Name).Split(',').ToList()
                            })
                                      .ToList();

                    // Flattens every zip entry into one MpaObject per level and groups them by
                    // level, so each group becomes one ElementMpa per address type. Group order
                    // follows the order in which levels first appear.
                    var group = PrapareFiltrZipCode(splitPath).Filtr.GroupBy(item => item.BaseType);
                    // group is a deferred query. Enumerating it here, and calling First on it
                    // inside the loop, runs the grouping again each time. Every group holds at
                    // least one entry, so First and Aggregate on it do not throw.
                    foreach (var el in group)
                    {
                        // Id and Name come from the first entry of the group. IdPath and
                        // IdPathParent join ids with ';'. Elements keeps only entries with
                        // positive ids, sorted by name. IsCollection is true only when more than
                        // one such entry exists.
                        ElementMpa el1 = new ElementMpa
                                         {
                                             Id = el.Select(i => i.Id).First(),
                                             IdPath = el.Select(it => it.Id.ToString()).Aggregate((i,j)=> i+";"+ j),
                                             Name = el.Select(i => i.Name).First(),
                                             Elements = el.Where(i=>i.Id >0).OrderBy(it=>it.Name).ToList(),
                                             TypeElement = el.Key,
                                             IdPathParent = el.Select(it =>it.ParentId).Distinct().Select(it =>it.ToString()).Aggregate((i,j)=> i+";"+ j),
                                             IsCollection = el.Count(i => i.Id > 0) > 1
                                         };
                        if (el.Key == PoaAddressType.StreetName)
                        {
                            // For the street level, IsCollection depends on how many localities
                            // are present rather than how many streets. First throws when no
                            // locality group exists, and the catch then empties the whole result.
                            el1.IsCollection = group.First(t => t.Key == PoaAddressType.LocalityName).Count(k => k.Id > 0) > 1;
                        }
                        // Elements are added in group order, which follows the level order
                        // produced by PrapareFiltrZipCode for the first zip entry.
                        parentPathElem.Add(el1);

                    }
                }
                catch (Exception ex)
                {
                    // Every method logs with the same resource message, so the exception passed in
                    // is what tells the call sites apart.
                    Logger.LogError(Resources.Lang.Web.WystapilBladPodczasPobieraniaDanychZMPAProxy, ex);
                    // A faulted client is aborted. A client that is still open is closed. When the
                    // Close in the try has already run, State is Closed and neither branch runs.
                    if (client.State == CommunicationState.Faulted)
                    {
                        client.Abort();
                    }
                    else if (client.State != CommunicationState.Closed)
                    {
                        client.Close();
                    }
                    // Records the failure so the list can be emptied after the client is disposed.
                    success = false;
                }
            }
            // Any failure returns an empty list, so callers never see a partly built result.
            if (!success)
            {
                parentPathElem.Clear();
            }
            return parentPathElem;
        }

        /// <summary>
        /// Returns the chain from the province down to the given element, as built by
        /// GetStructUpMpa. It gives an empty list on failure. The client is not closed in the try,
        /// so it is released only when the using block disposes it.
        /// </summary>
        [JsonMethod(Name = "GetStructUpMpaFilter")]
        public List<MpaObject> GetStructUpMpaFilter(MpaFiltr m_element)
        {
            var parentElementMpas = new List<MpaObject>();
            bool success = true;
            using (var client = CreateClientPoa())
            {
                try
                {
                    client.Open();
                    // TypeMpa is a Guid. The converted PoaAddressType picks both the slot in the
                    // query and how many levels are mapped back.
                    var type = ConvertMpaObject.GetPoaAddresTypeFromGuid(m_element.TypeMpa);
                    // The query carries only the element's id, set in the slot for its type. The
                    // name is not sent.
                    var res = client.GetStructUp(CreatePoaInfo(m_element.Id, type));
                    // The same type is passed on, so a locality gives four levels and a street
                    // gives five.
                    parentElementMpas.AddRange(GetStructUpMpa(res, type));
                }
                catch (Exception ex)
                {
                    Logger.LogError(Resources.Lang.Web.WystapilBladPodczasPobieraniaDanychZMPAProxy, ex);
                    // Unlike the zip methods, this catch does not close a client that is not
                    // faulted. That client is left to disposal.
                    if (client.State == CommunicationState.Faulted)
                    {
                        client.Abort();
                    }
                    success = false;
                }
            }
            // Gives the caller an empty list instead of a partly filled one when the mapping
            // throws partway through.
            if (!success)
            {
                parentElementMpas.Clear();
            }
            return parentElementMpas;
        }

        /// <summary>
        /// Asks the registry for hints of the element's own type, with a parent built from the
        /// element's id or name. It reports whether the total is above zero.
        /// </summary>
        [JsonMethod(Name = "HasChildren")]
        public bool HasChildren(MpaFiltr m_element)
        {
            // Stays false unless the call succeeds and reports at least one match.
            var hasChildren = false;
            using (var client = CreateClientPoa())
            {
                try
                {
                    client.Open();
                    var type = ConvertMpaObject.GetPoaAddresTypeFromGuid(m_element.TypeMpa);
                    // No identifiers and no sorting are sent. Only the parent and the type narrow
                    // the query.
                    PoaChildrenQueryParams poaChildrenQueryParams = new PoaChildrenQueryParams()
                    {
                        Type = m_element.TypeMpa,
                        Range = new Range()
                        {
                            Count = 0,
                            Enabled = true
                        },
                        SortOrder = SortOrder.None,
                        Identifiers = new int[0],
                        Parent = CreatePoaInfoByFiltr(m_element)
                    };
                    // A Count of 0 asks only for the total, so the answer comes from TotalCount
                    // without loading any items.
                    hasChildren = client.GetHints(poaChildrenQueryParams).TotalCount>0;
                }
                catch (Exception ex)
                {
                    // On failure the method reports false, which callers cannot tell apart from
                    // "no children".
                    Logger.LogError(Resources.Lang.Web.WystapilBladPodczasPobieraniaDanychZMPAProxy, ex);
                    // A failure leaves hasChildren false. A client that is not faulted is left to
                    // the using block's disposal.
                    if (client.State == CommunicationState.Faulted)
                    {
                        client.Abort();
                    }
                }
            }
            // True only when TotalCount is positive.
            return hasChildren;
        }

        /// <summary>
        /// Lists the hints of checkElement's type under the parents described by filtrElements, one
        /// query per parent id when the filter is of a higher level. Each hint becomes an
        /// MpaObject, and a single hint is preselected.
        /// </summary>
        [JsonMethod(Name = "GetElementByTypeFilter")]
        public ElementMpa GetElementByFilter(MpaFiltr checkElement, MpaFiltr filtrElements)
        {
            // Starts as an empty collection, so an exception still returns a valid object with no
            // items. IsComplete then stays at its default.
            var element = new ElementMpa
                          {
                              IsCollection = true,
                              Elements = new List<MpaObject>()
                          };

            // Running sums over all queries. Their comparison at the end fills IsComplete.
            int loadElements = 0;
            int allElements = 0;
            using (var client = CreateClientPoa())
            {
                try
                {
                    // TypeElement is set before any remote call, so it is already filled on the
                    // error path.
                    element.TypeElement = checkElement.TypeMpa.GetPoaAddresTypeFromGuid();
                    // The queries are built before the client is opened, so a conversion error
                    // here reaches the catch while the client is not yet open.
                    var poaChildrenQueryParamses = PrepareChildrenQueryParamses(checkElement, filtrElements);
                    var poaIdNamePaths = new List<PoaIdNamePath>();
                    // One client is shared by every query in the loop.
                    client.Open();
                    // Results from each parent are appended in query order and are not
                    // de-duplicated or sorted here, so the same name can appear under several
                    // parents.
                    foreach (var poaChildrenQueryParamse in poaChildrenQueryParamses)
                    {
                        // Each call returns at most the first page of 20 set by
                        // PrapareElementByMpaFiltr, together with the full TotalCount for that
                        // parent.
                        var result = client.GetHints(poaChildrenQueryParamse);
                        poaIdNamePaths.AddRange(result.Object);
                        // Example: two parents with TotalCount 30 and 5 load 20 + 5 = 25 of 35
                        // items, so IsComplete becomes false.
                        loadElements += result.Object.Length;
                        allElements += result.TotalCount;
                    }
                    // The client is closed before the local mapping, so the catch skips Close when
                    // the mapping fails.
                    client.Close();
                    // Every loaded hint becomes one MpaObject, in the order it was received.
                    foreach (var poaIdNamePath in poaIdNamePaths)
                    {
                        // Path is the idPath without trailing commas and without the element's own
                        // id, then ';'-separated. For id 12 and idPath "364105,7,12," this gives
                        // "364105,7", then "0,7", then "0;7". Only whole entries equal to the id
                        // are dropped.
                        var elementMpa = new MpaObject()
                                         {
                                             Id = poaIdNamePath.id.Value,
                                             Path = string.Join(",", poaIdNamePath.idPath.TrimEnd(',').Split(',').
                                                                  Where(s => s != poaIdNamePath.id.ToString()).ToArray()).
                                                                  TrimEnd(',').
                                                                  Replace("364105", "0").
                                                                  Replace(",", ";")
                                                                  ,
                                             Name = poaIdNamePath.name.Trim()
                                         };
                        // Elements was created empty in the initialiser, so Add works even for the
                        // first hint.
                        element.Elements.Add(elementMpa);
                    }
                    // When exactly one hint exists it is preselected as the element's value.
                    if (poaIdNamePaths.Count == 1)
                    {
                        // Id, Name and IsCollection are changed only in this single-hint case.
                        // Otherwise Id and Name keep their defaults.
                        element.Id = poaIdNamePaths.First().id.Value;
                        element.Name = poaIdNamePaths.First().name.Trim();
                        element.IsCollection = false;
                    }
                    // IsComplete is false when any query returned fewer items than its TotalCount,
                    // meaning the page size of 20 truncated the list.
                    element.IsComplete = loadElements == allElements;
                }
                catch (Exception ex)
                {
                    // On failure the method still returns the partly filled element, with whatever
                    // hints were added before the error.
                    Logger.LogError(Resources.Lang.Web.WystapilBladPodczasPobieraniaDanychZMPAProxy, ex);
                    if (client.State == CommunicationState.Faulted)
                    {
                        client.Abort();
                    }
                    else if (client.State != CommunicationState.Closed)
                    {
                        // Reached when the error happened before Close in the try, including
                        // before Open.
                        client.Close();
                    }
                }
            }
            return element;
        }

        /// <summary>
        /// Builds the hint queries for GetElementByFilter. It makes one query per parent id when
        /// the filter describes a higher level, and otherwise a single query whose parent comes
        /// from checkElement itself.
        /// </summary>
        private List<PoaChildrenQueryParams> PrepareChildrenQueryParamses(MpaFiltr checkElement,MpaFiltr filtrElements)
        {
            var listPoaChildrenQueryParamses = new List<PoaChildrenQueryParams>();
            // The comparison below treats a smaller PoaAddressType as a higher level, the same
            // order that CreatePathParent and CreatePoaInfoByFiltr use.
            var checkType = checkElement.TypeMpa.GetPoaAddresTypeFromGuid();
            // When the filter holds ids of a higher level, one query is issued per parent id.
            // Otherwise a single query uses the element's own id or name as the parent.
            if (filtrElements.IdArray != null)
            {
                var filtrType = filtrElements.TypeMpa.GetPoaAddresTypeFromGuid();
                // Both conditions are needed. An empty IdArray, or a filter at the same or a lower
                // level, falls through to the single query.
                if (filtrElements.IdArray.Length != 0 && filtrType < checkType)
                {
                    // Example: a county filter with IdArray [7, 8] and a locality check gives two
                    // queries, with District.id set to 7 and to 8.
                    foreach (var intId in filtrElements.IdArray)
                    {
                        // Each query is a new object, so setting Parent does not affect the other
                        // queries.
                        var p = PrapareElementByMpaFiltr(checkElement);
                        // The filter built here carries a single id. CreatePoaInfoByFiltr
                        // therefore sets that parent slot, and applies checkElement's name but not
                        // its id.
                        p.Parent = CreatePoaInfoByFiltr(checkElement, new MpaFiltr() { Id = intId, TypeMpa = filtrElements.TypeMpa });
                        listPoaChildrenQueryParamses.Add(p);
                    }
                    // Returns early, so the fallback below is never added next to the per-parent
                    // queries.
                    return listPoaChildrenQueryParamses;
                }
            }
            // The list is always empty when this line is reached, so this branch runs whenever the
            // early return did not.
            if (!listPoaChildrenQueryParamses.Any())
            {
                var p = PrapareElementByMpaFiltr(checkElement);
                // Without a filter, the parent comes from checkElement's own positive id or
                // non-blank name.
                p.Parent = CreatePoaInfoByFiltr(checkElement);
                listPoaChildrenQueryParamses.Add(p);
            }
            return listPoaChildrenQueryParamses;
        }



        /// <summary>
        /// Builds a hint query for the element's type with a first page of 20 and no sorting.
        /// Parent is filled in by the caller.
        /// </summary>
        private PoaChildrenQueryParams PrapareElementByMpaFiltr(MpaFiltr elem)
        {
            // The page size that fills GetElementByFilter's IsComplete check.
            const int count = 20;
            // StartIndex is not set, so the query uses the Range default.
            return new PoaChildrenQueryParams()
                   {
                       Type = elem.TypeMpa,
                       Range = new Range()
                               {
                                   Count = count,
                                   Enabled = true
                               },
                       SortOrder = SortOrder.None,
                       Identifiers = elem.IdArray != null ? elem.IdArray.Length > 1 ? elem.IdArray : new int[0] : new int[0],
                   };
        }

        /// <summary>
        /// Resolves the address fields typed in a form. A zip code result wins. Without one, and
        /// when a zip code is not required, a name search on the most specific typed field is used.
        /// Any exception empties the returned list.
        /// </summary>
        [JsonMethod(Name = "GetElementByInputValue")]
        public List<ElementMpa> GetElementByInputValue(MpaFiltr[] inputElements, bool zipCodeRequired)
        {
            var poaelementMpas = new List<ElementMpa>();
            bool success = true;
            // The page size for the name hint loop. The loop condition also uses it to count how
            // many items have been fetched.
            const int count = 20;
            // Set when a name hint's path matches the typed higher-level names. Only then is the
            // parent chain fetched.
            bool findItems = false;
            // Set when the zip lookup returned levels. It blocks the name search.
            bool checkExist = false;
            // Gathers every page of hints from the name search loop.
            var poaIdNamePaths = new List<PoaIdNamePath>();
            // Stays empty unless a hint matched. It is then filled with the chain returned by
            // GetStructUpMpaFilter.
            var parentMpaElements = new List<MpaObject>();
            // Holds the per-level result of the zip lookup. The loops below change these
            // ElementMpa objects in place.
            var poompElemenst = new List<ElementMpa>();
            using (var client = CreateClientPoa())
            {
                try
                {
                    client.Open();
                    // The running ';' path of the ids picked so far for the typed levels in the
                    // zip branch. It starts at the root "0".
                    var parentPath = "0";
                    // Values the registry did not recognise get synthetic ids counting down from
                    // int.MaxValue, so they cannot collide with registry ids and stay distinct
                    // from one another.
                    var defaultId = Int32.MaxValue;
                    // The most specific non-zip field with text drives the name search. The zip
                    // field is the one with the UnknowName type.
                    var filtrNoZipCode =
                        inputElements.Where(n => !n.Name.Trim().IsNullOrWhiteSpace() && n.TypeMpa.GetPoaAddresTypeFromGuid() != PoaAddressType.UnknowName)
                                     .OrderByDescending(c => c.TypeMpa.GetPoaAddresTypeFromGuid()).FirstOrDefault();
                    // Every candidate here has the same type, so the stable OrderBy keeps input
                    // order and the first non-blank zip field is taken.
                    var filtrZipCode =
                        inputElements.Where(n => !n.Name.Trim().IsNullOrWhiteSpace() && n.TypeMpa.GetPoaAddresTypeFromGuid() == PoaAddressType.UnknowName)
                                     .OrderBy(c => c.TypeMpa.GetPoaAddresTypeFromGuid()).FirstOrDefault();
                    // A zip code takes precedence. When it resolves to anything, checkExist skips
                    // the name search below.
                    if (filtrZipCode != null)
                    {
                        // Calls the public zip method, which opens its own second client while
                        // this one is still open. Its failures come back as an empty list, not as
                        // an exception.
                        poompElemenst = GetElementsFromZipCode(filtrZipCode.Name);
                        // An empty result, whether from a failure or from an unknown zip code,
                        // leaves checkExist false, so the name search may still run.
                        if (poompElemenst.Count > 0)
                        {
                            // The Guid of the zip field's type, used to leave the zip field out of
                            // the level matching.
                            var zipTypeGuid = ConvertMpaObject.GetGuidFromPoaAddresType(PoaAddressType.UnknowName);
                            // Each typed field is matched against the zip results for its level by
                            // case-insensitive, trimmed name. Matched and unmatched values both
                            // extend parentPath, which becomes the Path of later unmatched
                            // entries.
                            foreach (var element in inputElements.Where(it => it.TypeMpa != zipTypeGuid && !it.Name.Trim().IsNullOrWhiteSpace()))
                            {
                                // Each typed field is matched to the zip result of the same level.
                                // The ElementMpa found is the same object held in poompElemenst.
                                var existObject = poompElemenst.FirstOrDefault(type => type.TypeElement == element.TypeMpa.GetPoaAddresTypeFromGuid());
                                if (existObject != null)
                                {
                                    // Exists and the loop below use the same trimmed,
                                    // case-insensitive comparison, so the loop always finds a
                                    // match and takes the first one.
                                    if (existObject.Elements.Exists(i => i.Name.Trim().ToLower().Equals(element.Name.Trim().ToLower())))
                                    {
                                        foreach (var objMpa in existObject.Elements)
                                        {
                                            if (objMpa.Name.Trim().ToLower() == element.Name.Trim().ToLower())
                                            {
                                                // The zip level's own Id and Name are replaced by
                                                // those of the matched entry.
                                                existObject.Id = objMpa.Id;
                                                existObject.Name = objMpa.Name.Trim();
                                                // Example: a match with Path "0;3;7" and Id 12 gives
                                                // SelectIdPath "0;3;7;12".
                                                existObject.SelectIdPath = objMpa.Path + ";" + existObject.Id;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An unmatched typed value is added as an alternative
                                        // entry with a synthetic id, so the form keeps what the
                                        // user typed.
                                        existObject.Id = defaultId;
                                        // IdPath gets the synthetic id appended to the ids that
                                        // came from the zip lookup.
                                        existObject.IdPath = existObject.IdPath + ";" + defaultId.ToString();
                                        existObject.Name = element.Name;
                                        existObject.IsCollection = true;
                                        existObject.Elements.Add(new MpaObject()
                                                                 {

                                                                     BaseType = element.TypeMpa.GetPoaAddresTypeFromGuid(),
                                                                     Name = element.Name,
                                                                     Id = defaultId,
                                                                     Path = parentPath
                                                                 });
                                        // Example: with parentPath "0;3", the first unmatched
                                        // value gives SelectIdPath "0;3;2147483647".
                                        existObject.SelectIdPath = parentPath + ";" + defaultId;
                                        existObject.AlternativeObject = true;
                                        // Counting down keeps a second unmatched value from taking
                                        // the same id. The next one gets 2147483646.
                                        defaultId--;
                                    }
                                    // Both matched and unmatched levels are marked complete and
                                    // checked, and are added in the order of the typed fields.
                                    existObject.IsComplete = true;
                                    existObject.IsCheck = true;
                                    poaelementMpas.Add(existObject);
                                    // Example: "0", then province 3, then county 7 gives "0;3;7".
                                    // An unmatched level adds its synthetic id instead.
                                    parentPath = parentPath + ";" + existObject.Id;
                                }
                                else
                                {
                                    // A typed level that the zip code does not cover is returned
                                    // as a standalone entry with id 0 and placeholder paths.
                                    poaelementMpas.Add(new ElementMpa()
                                                       {
                                                           Id = 0,
                                                           IdPath = "0",
                                                           Name = element.Name,
                                                           Elements = new List<MpaObject>()
                                                                      {
                                                                          new MpaObject()
                                                                          {
                                                                              // The standalone entry keeps the typed name and
                                                                              // type, with fixed zero paths in place of registry
                                                                              // ids.
                                                                              BaseType = element.TypeMpa.GetPoaAddresTypeFromGuid(),
                                                                              Name = element.Name,
                                                                              Id = 0,
                                                                              Path = "0;0"
                                                                          }
                                                                      },
                                                           IsCollection = false,
                                                           TypeElement = element.TypeMpa.GetPoaAddresTypeFromGuid(),
                                                           IsComplete = false,
                                                           SelectIdPath = "0;0;0",
                                                           IsCheck = true
                                                       });
                                }
                            }
                            // Zip levels the user did not type are appended unchecked, after the
                            // typed ones.
                            foreach (var elementMpa in poompElemenst)
                            {
                                // Zip levels are compared by TypeElement, so a level already added
                                // from a typed field is not added again.
                                if (!poaelementMpas.Exists(it => it.TypeElement == elementMpa.TypeElement))
                                {
                                    elementMpa.IsComplete = true;
                                    elementMpa.IsCheck = false;
                                    poaelementMpas.Add(elementMpa);
                                }
                            }
                            // Set only after a non-empty zip result has been merged.
                            checkExist = true;
                        }
                    }

                    // The name search runs only when the zip code gave nothing and a zip code is
                    // not required.
                    if (filtrNoZipCode != null && !checkExist && !zipCodeRequired)
                    {
                        // j is the level of the most specific typed field. It decides the query
                        // type, the parent slots and how the chain is built.
                        var j = filtrNoZipCode.TypeMpa.GetPoaAddresTypeFromGuid();
                        // A name-only parent entry with no id. It fills the slot for j in the else
                        // branch below.
                        var poaNamePath = new PoaIdNamePath()
                                          {
                                              name = filtrNoZipCode.Name
                                          };
                        // Type and Parent are filled in by the branches below, and StartIndex is
                        // set on every pass of the loop.
                        var poaQueryParamsHints = new PoaChildrenQueryParams()
                                                  {
                                                      Identifiers = new int[0],
                                                      SortOrder = SortOrder.None,
                                                      Range = new Range()
                                                              {
                                                                  Enabled = true,
                                                                  Count = count
                                                              }
                                                  };
                        var localityType =
                            ConvertMpaObject.GetGuidFromPoaAddresType(PoaAddressType.LocalityName);
                        // The first non-blank locality field in input order, or null when none was
                        // typed.
                        var queryInputVal = inputElements.FirstOrDefault(n=>!n.Name.Trim().IsNullOrWhiteSpace() && n.TypeMpa == localityType);

                        // A street is looked up through its locality. The hint query searches
                        // localities by the typed locality name, or by an empty name when no
                        // locality was typed.
                        if (j == PoaAddressType.StreetName)
                        {
                            // The query searches localities. A typed street name never reaches the
                            // hint query.
                            poaQueryParamsHints.Type = localityType;
                            poaQueryParamsHints.Parent = new PoaInfo()
                                                         {
                                                             Locality = queryInputVal != null
                                                                            ? new PoaIdNamePath()
                                                                              {
                                                                                  name = queryInputVal.Name
                                                                              }
                                                                            : new PoaIdNamePath(),
                                                             Province = new PoaIdNamePath(),
                                                             Section = new PoaIdNamePath(),
                                                             Quarter = new PoaIdNamePath(),
                                                             Community = new PoaIdNamePath(),
                                                             District = new PoaIdNamePath(),
                                                             Street = new PoaIdNamePath()
                                                         };
                        }
                        else
                        {
                            // Only the slot for j gets the typed name, and the other slots are
                            // empty entries. For a type not covered by these conditions every slot
                            // is empty, so the query is narrowed only by its type.
                            poaQueryParamsHints.Type = filtrNoZipCode.TypeMpa;
                            poaQueryParamsHints.Parent = new PoaInfo()
                                                         {
                                                             Locality = j == PoaAddressType.LocalityName ? poaNamePath : new PoaIdNamePath(),
                                                             Province = j == PoaAddressType.ProvinceName ? poaNamePath : new PoaIdNamePath(),
                                                             Section = new PoaIdNamePath(),
                                                             Quarter = new PoaIdNamePath(),
                                                             Community = j == PoaAddressType.BuildingGroupName ? poaNamePath : new PoaIdNamePath(),
                                                             District =
                                                                 j == PoaAddressType.CountyName ? poaNamePath : new PoaIdNamePath(),
                                                             Street = j == PoaAddressType.StreetName
                                                                          ? poaNamePath
                                                                          : new PoaIdNamePath()
                                                         };
                        }
                        // Counts pages already fetched. It sets StartIndex and the bound in the
                        // loop condition.
                        var countQuery = 0;
                        CollectionResultOfArrayOfPoaIdNamePathaWBzfzlh resultObject;
                        do
                        {
                            // Pages through all hints, each page holding Range.Count items. With
                            // 45 hits and pages of 20, StartIndex runs 0, 20, 40 and the loop
                            // stops after three calls because 45 > 60 is false.
                            poaQueryParamsHints.Range.StartIndex = count * countQuery;
                            // Each call uses the same client, which stays open until the using
                            // block disposes it.
                            resultObject = client.GetHints(poaQueryParamsHints);
                            // Every page is appended, so hints that repeat across pages appear
                            // more than once.
                            poaIdNamePaths.AddRange(resultObject.Object);
                            countQuery++;
                        }
                        // The loop runs at least once, so a zero TotalCount still makes one call.
                        // The condition uses the total from the latest page only.
                        while (resultObject.TotalCount >
                               poaQueryParamsHints.Range.Count * countQuery);

                        // For a street the parent chain is built from the locality entry, because
                        // the hint query above searches localities rather than streets. Otherwise
                        // it is built from the most specific typed element itself.
                        var localityFiltr = queryInputVal ?? new MpaFiltr() { TypeMpa = localityType };
                        // Example: typed province "A", county "B", locality "C" and street "D".
                        // For the street search, pathParent is built from the locality filter,
                        // giving "A, B", so a locality hint named "C" with path "A, B" matches.
                        var pathParent = j == PoaAddressType.StreetName
                                             ? CreatePathParent(localityFiltr, inputElements)
                                             : CreatePathParent(filtrNoZipCode, inputElements);
                        // Hints are checked in the order they were received, and the first exact,
                        // case-sensitive path match wins.
                        foreach (var poaIdNamePath in poaIdNamePaths)
                        {
                            // A hint is taken as the match only when its name path equals the
                            // names typed for the higher levels, joined with ", ". The first such
                            // hint sets the filter's Id. If none matches, findItems stays false
                            // and nothing from this branch is added.
                            if (poaIdNamePath.path.Equals(pathParent))
                            {
                                // This assigns Id on an MpaFiltr taken from inputElements, or on
                                // the new locality filter, which GetStructUpMpaFilter then reads.
                                findItems = true;
                                (j == PoaAddressType.StreetName ? localityFiltr : filtrNoZipCode).Id = poaIdNamePath.id.Value;
                                break;
                            }
                        }
                        if (findItems)
                        {
                            // Separator for the street's Path below.
                            var sign = ";";
                            if (j == PoaAddressType.StreetName)
                            {
                                // The registry returns the chain up to the locality, and the
                                // street is appended by hand with no Id. Its Path joins the ids of
                                // all lower-typed levels in ascending type order.
                                parentMpaElements = GetStructUpMpaFilter(localityFiltr);
                                // The street entry has no registry id, so its Id keeps the
                                // default. Example: a chain with ids 3, 7, 9 and 12 gives the Path
                                // "3;7;9;12", which has no leading "0", unlike the registry paths.
                                parentMpaElements.Add(new MpaObject()
                                                      {
                                                          BaseType = j,
                                                          Name = filtrNoZipCode.Name,
                                                          Path = parentMpaElements.Where(it => it.BaseType < PoaAddressType.StreetName).OrderBy(ord=>ord.BaseType).Select(it => it.Id.ToString())
                                                            .Aggregate((i, it) => i + sign + it)
                                                      });
                            }
                            else
                            {
                                // The chain ends at the matched element itself, because its Id was
                                // just set from the hint.
                                parentMpaElements = GetStructUpMpaFilter(filtrNoZipCode);
                            }
                        }
                        // Empty when no hint matched, so the method then returns an empty list
                        // without an error.
                        foreach (var mpaElement in parentMpaElements)
                        {
                            // Each level becomes a checked, non-collection ElementMpa holding its
                            // single MpaObject. Example: Path "0;3" and Id 7 give SelectIdPath
                            // "0;3;7".
                            poaelementMpas.Add(new ElementMpa()
                                               {
                                                   Id = mpaElement.Id,
                                                   IdPath = mpaElement.Id.ToString(),
                                                   Elements = new List<MpaObject>()
                                                              {
                                                                  mpaElement
                                                              },
                                                   Name = mpaElement.Name,
                                                   IsCollection = false,
                                                   TypeElement = mpaElement.BaseType,
                                                   IsComplete = false,
                                                   SelectIdPath = mpaElement.Path + ";" + mpaElement.Id,
                                                   IsCheck = true
                                               });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the nested calls are already handled inside them. This catch
                    // handles this method's own client and the local processing.
                    Logger.LogError(Resources.Lang.Web.WystapilBladPodczasPobieraniaDanychZMPAProxy, ex);
                    if (client.State == CommunicationState.Faulted)
                    {
                        client.Abort();
                    }
                    // Makes the method return an empty list, even when the zip branch had already
                    // added entries.
                    success = false;
                }
            }
            if (!success)
            {
                poaelementMpas.Clear();
            }
            return poaelementMpas;
        }

        /// <summary>
        /// Lists readable name paths for a zip code: one per non-street entry, and one per distinct
        /// street parent. It gives an empty list on failure. The client is not closed in the try
        /// and is released only when the using block disposes it.
        /// </summary>
        [JsonMethod(Name = "GetPathsByZipCode")]
        public List<string> GetPathsByZipCode(string m_zipCode)
        {
            var parentPathElem = new List<string>();
            bool success = true;
            using (var client = CreateClientPoa())
            {
                try
                {
                    client.Open();
                    // Uses the same normalised zip code as GetElementsFromZipCode.
                    var poaEntityArray = client.GetElementsForZip(FormatterMpa.FormatZipCode(m_zipCode));
                    // Entries are handled in registry order, and that order decides which street
                    // parents count as already present.
                    for (int i = 0; i < poaEntityArray.Length; i++)
                    {
                        var item = poaEntityArray[i];
                        // The entry type arrives as a Guid and is converted before the comparison.
                        if (ConvertMpaObject.GetPoaAddresTypeFromGuid(item.Type) == PoaAddressType.StreetName)
                        {
                            // Street entries contribute only their parent name path, and it is
                            // skipped when an existing entry already contains that text. This
                            // reduces many streets to one entry per place.
                            if (!parentPathElem.Exists(i1 => i1.Contains(item.NamePath)))
                            {
                                // Example: after the entry "X, Y, Z" has been added, a street
                                // whose NamePath is "X, Y" is skipped, because the check is a
                                // substring test and not an equality test.
                                parentPathElem.Add(item.NamePath);
                            }
                        }
                        else
                        {
                            // Non-street entries are listed as their full name path, without
                            // de-duplication.
                            parentPathElem.Add(item.NamePath + ", " + item.Name);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Same handling as in the other methods. The success flag below empties the
                    // list.
                    Logger.LogError(Resources.Lang.Web.WystapilBladPodczasPobieraniaDanychZMPAProxy, ex);
                    if (client.State == CommunicationState.Faulted)
                    {
                        client.Abort();
                    }
                    success = false;
                }
            }
            if (!success)
            {
                // Discards entries added before the failure.
                parentPathElem.Clear();
            }
            return parentPathElem;
        }


        /// <summary>
        /// Turns each id path into one MpaObject per level, at fixed positions: index 1 is
        /// province, 2 county, 3 building group, 4 locality and 5 street. Index 0 is skipped, and
        /// "0" stands for the root in Path. Name indices are one lower because the name path has no
        /// root entry.
        /// </summary>
        private CollectionFiltr PrapareFiltrZipCode(List<ElementsForZip> list)
        {
            // Filtr collects the objects of every zip entry in list order, so the same level can
            // appear several times across entries.
            CollectionFiltr mc = new CollectionFiltr();
            foreach (var i in list)
            {

                // Counts the ids including the leading root at index 0. Example: "R,3,7,9," gives
                // ["R","3","7","9"], a count of 4, and so province, county and building group.
                var count = i.SplitPath.Count;
                if (count > 1)
                {
                    // The province gets ParentId 0 and Path "0", because nothing sits above it
                    // apart from the root.
                    mc.Filtr.Add(new MpaObject()
                    {
                        Id = Convert.ToInt32(i.SplitPath[1]),
                        ParentId = 0,
                        Name = i.SplitNamePath[0].Trim(),
                        Path = "0", 
                        BaseType = PoaAddressType.ProvinceName
                    });
                }
                if (count > 2)
                {
                    // Example: SplitPath ["R","3","7"] gives Id 7, ParentId 3 and Path "0;3".
                    mc.Filtr.Add(new MpaObject()
                    {
                        Id = Convert.ToInt32(i.SplitPath[2]),
                        ParentId = Convert.ToInt32(i.SplitPath[1]),
                        Path = "0;" + i.SplitPath[1],
                        Name = i.SplitNamePath[1].Trim(),
                        BaseType = PoaAddressType.CountyName
                    });
                }
                if (count > 3)
                {
                    // Path lists the root and both ancestors. For ["R","3","7","9"] that is
                    // "0;3;7" with Id 9.
                    mc.Filtr.Add(new MpaObject()
                    {
                        Id = Convert.ToInt32(i.SplitPath[3]),
                        ParentId = Convert.ToInt32(i.SplitPath[2]),
                        Path = "0;" + i.SplitPath[1] + ";" + i.SplitPath[2],
                        Name = i.SplitNamePath[2].Trim(),
                        BaseType = PoaAddressType.BuildingGroupName
                    });
                }
                if (count > 4)
                {
                    // The locality name is at index 3 of SplitNamePath, one position below its id
                    // index.
                    mc.Filtr.Add(new MpaObject()
                    {
                        Id = Convert.ToInt32(i.SplitPath[4]),
                        ParentId = Convert.ToInt32(i.SplitPath[3]),
                        Path = "0;" + i.SplitPath[1] + ";" + i.SplitPath[2] + ";" + i.SplitPath[3],
                        Name = i.SplitNamePath[3].Trim(),
                        BaseType = PoaAddressType.LocalityName
                    });
                }
                if (count > 5)
                {
                    // Only paths with at least six ids reach the street level. The street name is
                    // the entry's own Name, appended last by the caller.
                    mc.Filtr.Add(new MpaObject()
                    {
                        Id = Convert.ToInt32(i.SplitPath[5]),
                        ParentId = Convert.ToInt32(i.SplitPath[4]),
                        Path = "0;" + i.SplitPath[1] + ";" + i.SplitPath[2] + ";" + i.SplitPath[3] + ";" + i.SplitPath[4],
                        Name = i.SplitNamePath[4].Trim(),
                        BaseType = PoaAddressType.StreetName
                    });
                }
            }
            // Convert.ToInt32 throws on a non-numeric part, and the caller's catch then returns an
            // empty list.
            return mc;
        }

        /// <summary>
        /// Joins the names typed for the levels above item, which GetElementByInputValue compares
        /// exactly with a hint's path.
        /// </summary>
        private string CreatePathParent(MpaFiltr item, MpaFiltr[] inputElements)
        {
            const string delimeter = ", ";
            var zipTypeGuid = ConvertMpaObject.GetGuidFromPoaAddresType(PoaAddressType.UnknowName);
            // The level of item, used to keep only the typed fields above it.
            var currentType = item.TypeMpa.GetPoaAddresTypeFromGuid();
            // Joins the trimmed-checked names of the lower-typed levels in ascending type order
            // with ", ", for example "A, B". When no such level exists the result is an empty
            // string.
            return string.Join(delimeter, inputElements.Where(it => it.TypeMpa != zipTypeGuid && it.TypeMpa != item.TypeMpa && !it.Name.Trim().IsNullOrWhiteSpace() && it.TypeMpa.GetPoaAddresTypeFromGuid() < currentType).OrderBy(ord => ord.TypeMpa.GetPoaAddresTypeFromGuid()).Select(sel => sel.Name).ToArray());
        }

        /// <summary>
        /// Gives each call a new client built with its default configuration. The calling method
        /// opens it and disposes it through its using block.
        /// </summary>
        private PoaServiceClient CreateClientPoa()
        {
            return new PoaServiceClient();
        }

        /// <summary>
        /// Builds the parent for a hints query. With a filter, only a positive id of a higher level
        /// sets its slot. Without one, the element's own positive id sets its slot. A non-blank
        /// name then replaces that element's slot with a name-only entry, dropping its id.
        /// </summary>
        private PoaInfo CreatePoaInfoByFiltr(MpaFiltr actualElement, MpaFiltr filtrElements = null)
        {
            // Every slot starts as an empty entry rather than null, unlike CreatePoaInfo, which
            // leaves the other slots null.
            var r = new PoaInfo()
                    {
                        Locality = new PoaIdNamePath(),
                        Province = new PoaIdNamePath(),
                        Section = new PoaIdNamePath(),
                        Quarter = new PoaIdNamePath(),
                        Community = new PoaIdNamePath(),
                        District = new PoaIdNamePath(),
                        Street = new PoaIdNamePath()
                    };
            var actualType = actualElement.TypeMpa.GetPoaAddresTypeFromGuid();
            // With a filter, the element's own id is never used. Only its name can still be
            // applied below.
            if (filtrElements != null)
            {
                var filtrType = filtrElements.TypeMpa.GetPoaAddresTypeFromGuid();
                // Example: checking a locality with filter county id 7 sets District.id to 7. An
                // id of 0 or less, or a filter at the same or a lower level, leaves every slot
                // empty.
                if (filtrElements.Id > 0 && filtrType < actualType)
                {
                    // StreetName has no case here, and Section and Quarter are never set by this
                    // method.
                    switch (filtrType)
                    {
                        case PoaAddressType.LocalityName:
                            r.Locality = new PoaIdNamePath()
                                         {
                                             id = filtrElements.Id
                                         };
                            break;
                        case PoaAddressType.BuildingGroupName:
                            r.Community = new PoaIdNamePath()
                                          {
                                              id = filtrElements.Id
                                          };
                            break;
                        case PoaAddressType.CountyName:
                            r.District = new PoaIdNamePath()
                                         {
                                             id = filtrElements.Id
                                         };
                            break;
                        case PoaAddressType.ProvinceName:
                            r.Province = new PoaIdNamePath()
                                         {
                                             id = filtrElements.Id
                                         };
                            break;
                    }
                }
            }
            else
            {
                // Without a filter, only a positive id is placed, in the slot for the element's
                // own type.
                if (actualElement.Id > 0)
                {
                    switch (actualType)
                    {
                        case PoaAddressType.StreetName:
                            r.Street = new PoaIdNamePath()
                                       {
                                           id = actualElement.Id
                                       };
                            break;
                        case PoaAddressType.LocalityName:
                            r.Locality = new PoaIdNamePath()
                                         {
                                             id = actualElement.Id
                                         };
                            break;
                        case PoaAddressType.BuildingGroupName:
                            r.Community = new PoaIdNamePath()
                                          {
                                              id = actualElement.Id
                                          };
                            break;
                        case PoaAddressType.CountyName:
                            r.District = new PoaIdNamePath()
                                         {
                                             id = actualElement.Id
                                         };
                            break;
                        case PoaAddressType.ProvinceName:
                            r.Province = new PoaIdNamePath()
                                         {
                                             id = actualElement.Id
                                         };
                            break;
                    }
                }
            }
            // The name is applied whether or not a filter was given. It replaces the id entry in
            // the same slot. Example: a locality with id 12 and name "C" ends up with Locality
            // holding only the name "C".
            if (!actualElement.Name.IsNullOrWhiteSpace())
            {
                switch (actualType)
                {
                    case PoaAddressType.StreetName:
                        r.Street = new PoaIdNamePath()
                                   {
                                       name = actualElement.Name
                                   };
                        break;
                    case PoaAddressType.LocalityName:
                        r.Locality = new PoaIdNamePath()
                                     {
                                         name = actualElement.Name
                                     };
                        break;
                    case PoaAddressType.BuildingGroupName:
                        r.Community = new PoaIdNamePath()
                                      {
                                          name= actualElement.Name
                                      };
                        break;
                    case PoaAddressType.CountyName:
                        r.District = new PoaIdNamePath()
                                     {
                                         name = actualElement.Name
                                     };
                        break;
                    case PoaAddressType.ProvinceName:
                        r.Province = new PoaIdNamePath()
                                     {
                                         name = actualElement.Name
                                     };
                        break;
                }
            }
            // Slots the switches did not touch are still empty PoaIdNamePath objects.
            return r;
        }


        /// <summary>
        /// Maps the registry's upward structure into a root-first chain ending at the requested
        /// level. Each Path lists "0" and the ancestor ids, separated by ';'. Unhandled types give
        /// an empty list.
        /// </summary>
        private List<MpaObject> GetStructUpMpa(ObjectResultOfPoaInfoaWBzfzlh infoPoa, PoaAddressType type)
        {
            // Levels are added from the root down, so the last element is the requested level
            // itself.
            List<MpaObject> list = new List<MpaObject>();
            // Each deeper case repeats the shallower ones and adds one level.
            switch (type)
            {
                case PoaAddressType.ProvinceName:
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Province, PoaAddressType.ProvinceName, "0"));
                    break;
                case PoaAddressType.CountyName:
                    // Example: province id 3 gives the county the Path "0;3".
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Province, PoaAddressType.ProvinceName, "0"));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.District, PoaAddressType.CountyName,
                                                          "0;" + infoPoa.Object.Province.id));
                    break;
                case PoaAddressType.BuildingGroupName:
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Province, PoaAddressType.ProvinceName, "0"));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.District, PoaAddressType.CountyName,
                                                          "0;" + infoPoa.Object.Province.id));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Community, PoaAddressType.BuildingGroupName,
                                                          "0;" + infoPoa.Object.Province.id + ";" + infoPoa.Object.District.id));
                    break;
                case PoaAddressType.LocalityName:
                    // Example: province 3, district 7 and community 9 give the Paths "0", "0;3",
                    // "0;3;7" and "0;3;7;9".
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Province, PoaAddressType.ProvinceName, "0"));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.District, PoaAddressType.CountyName,
                                                          "0;" + infoPoa.Object.Province.id));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Community, PoaAddressType.BuildingGroupName,
                                                          "0;" + infoPoa.Object.Province.id + ";" + infoPoa.Object.District.id));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Locality, PoaAddressType.LocalityName,
                                                         "0;" + infoPoa.Object.Province.id + ";" 
                                                         + infoPoa.Object.District.id + ";" + infoPoa.Object.Community.id));
                    break;
                case PoaAddressType.StreetName:
                    // The street level needs the Street part of the registry answer, which is
                    // filled only when the street query succeeded.
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Province, PoaAddressType.ProvinceName, "0"));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.District, PoaAddressType.CountyName,
                                                          "0;" + infoPoa.Object.Province.id));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Community, PoaAddressType.BuildingGroupName,
                                                          "0;" + infoPoa.Object.Province.id + ";"
                                                          + infoPoa.Object.District.id));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Locality, PoaAddressType.LocalityName,
                                                         "0;" + infoPoa.Object.Province.id + ";"
                                                         + infoPoa.Object.District.id + ";" + infoPoa.Object.Community.id));
                    list.Add(MapPoaIdNamePathToElementMpa(infoPoa.Object.Street, PoaAddressType.StreetName,
                                                         "0;" + infoPoa.Object.Province.id + ";"
                                                         + infoPoa.Object.District.id + ";" + infoPoa.Object.Community.id + ";" + infoPoa.Object.Locality.id));
                    break;

            }
            // Any type without a case returns an empty list, which callers pass on unchanged.
            return list;
        }

        /// <summary>
        /// Copies one registry entry into an MpaObject of the given level and path. Reading
        /// id.Value throws when the id is null, and the callers' catch blocks handle that. The name
        /// is copied without trimming.
        /// </summary>
        private MpaObject MapPoaIdNamePathToElementMpa(PoaIdNamePath entit, PoaAddressType type, string path)
        {
            return new MpaObject()
                   {
                       Id = entit.id.Value,
                       Name = entit.name,
                       BaseType = type,
                       Path = path
                   };
        }

        /// <summary>
        /// Only the slot matching the type is set. Other slots stay null, and an unhandled type
        /// sends an empty PoaInfo.
        /// </summary>
        private PoaInfo CreatePoaInfo(int idElement, PoaAddressType type)
        {
            // Slots the switch does not set stay null.
            var result = new PoaInfo();
            // Only the id is sent. The registry resolves the rest of the structure from it.
            var queryPoaIdNp = new PoaIdNamePath()
                               {
                                   id = idElement
                               };
            // Each type fills the same slot that CreatePoaInfoByFiltr uses: county goes to
            // District and building group to Community.
            switch (type)
            {
                case PoaAddressType.ProvinceName:
                    result.Province = queryPoaIdNp;
                    break;
                case PoaAddressType.CountyName:
                    result.District = queryPoaIdNp;
                    break;
                case PoaAddressType.BuildingGroupName:
                    result.Community = queryPoaIdNp;
                    break;
                case PoaAddressType.LocalityName:
                    result.Locality = queryPoaIdNp;
                    break;
                case PoaAddressType.StreetName:
                    result.Street = queryPoaIdNp;
                    break;
            }
            return result;
        }
    }
}
