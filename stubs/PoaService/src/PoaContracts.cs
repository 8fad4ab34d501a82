// Stands in for the data contracts of the outside postal address (POA) registry service, as its generated WCF client names them.
using System;

namespace RentaRel.BusinessPlatform.Common.MPA.Service
{
  /// <summary>An address item: id, name, its ids from the root (idPath, ','-ended) and the names above it (path).</summary>
  public class PoaIdNamePath
  {
    public int? id { get; set; }
    public string name { get; set; }
    public string idPath { get; set; }
    public string path { get; set; }
  }

  /// <summary>An address as one item per level.</summary>
  public class PoaInfo
  {
    public PoaIdNamePath Province { get; set; }
    public PoaIdNamePath District { get; set; }
    public PoaIdNamePath Community { get; set; }
    public PoaIdNamePath Locality { get; set; }
    public PoaIdNamePath Quarter { get; set; }
    public PoaIdNamePath Section { get; set; }
    public PoaIdNamePath Street { get; set; }
  }

  /// <summary>An entry of a zip code.</summary>
  public class PoaEntity
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public Guid Type { get; set; }
    public string Path { get; set; }
    public string NamePath { get; set; }
  }

  public enum SortOrder { None, Ascending, Descending }

  public class Range
  {
    public bool Enabled { get; set; }
    public int StartIndex { get; set; }
    public int Count { get; set; }
  }

  /// <summary>A hints query: items of a type under a parent address, optionally of given ids, one page of them.</summary>
  public class PoaChildrenQueryParams
  {
    public Guid Type { get; set; }
    public PoaInfo Parent { get; set; }
    public int[] Identifiers { get; set; }
    public Range Range { get; set; }
    public SortOrder SortOrder { get; set; }
  }

  public class CollectionResultOfArrayOfPoaIdNamePathaWBzfzlh
  {
    public PoaIdNamePath[] Object { get; set; }
    public int TotalCount { get; set; }
  }

  public class ObjectResultOfPoaInfoaWBzfzlh
  {
    public PoaInfo Object { get; set; }
  }
}
