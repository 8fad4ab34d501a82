// Stands in for the WCF client of the outside postal address (POA) registry service. It answers from the address
// records the host gives it in Records (each with its parent, so levels follow from depth under the root: 1 province,
// 2 district, 3 community, 4 locality, 5 street), not from the real registry.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace RentaRel.BusinessPlatform.Common.MPA.Service
{
  /// <summary>An address record of the registry; the root has parent 0.</summary>
  public class PoaRecord
  {
    public int Id { get; set; }
    public int ParentId { get; set; }
    public string Name { get; set; }
    public Guid Type { get; set; }
    public string ZipCode { get; set; }
  }

  public class PoaServiceClient : IDisposable
  {
    public static readonly List<PoaRecord> Records = new List<PoaRecord>();

    public CommunicationState State { get; private set; } = CommunicationState.Created;

    public void Open() => State = CommunicationState.Opened;

    public void Close() => State = CommunicationState.Closed;

    public void Abort() => State = CommunicationState.Closed;

    public void Dispose() => Close();

    public PoaEntity[] GetElementsForZip(string a_zipCode)
    {
      return Records.Where(r => r.ZipCode == a_zipCode)
        .Select(r => { var item = Item(r); return new PoaEntity { Id = r.Id, Name = r.Name, Type = r.Type, Path = item.idPath, NamePath = item.path }; })
        .ToArray();
    }

    public CollectionResultOfArrayOfPoaIdNamePathaWBzfzlh GetHints(PoaChildrenQueryParams a_query)
    {
      var found = Records.Where(r => r.Type == a_query.Type
                                     && (a_query.Identifiers == null || a_query.Identifiers.Length == 0 || a_query.Identifiers.Contains(r.Id))
                                     && Slots(a_query.Parent).All(s => Matches(Chain(r), s.Key, s.Value)))
        .ToList();
      var page = a_query.Range != null && a_query.Range.Enabled ? found.Skip(a_query.Range.StartIndex).Take(a_query.Range.Count) : found;
      return new CollectionResultOfArrayOfPoaIdNamePathaWBzfzlh { Object = page.Select(Item).ToArray(), TotalCount = found.Count };
    }

    public ObjectResultOfPoaInfoaWBzfzlh GetStructUp(PoaInfo a_address)
    {
      var slot = Slots(a_address).Where(s => s.Value.id.HasValue).OrderBy(s => s.Key).LastOrDefault();
      var record = slot.Value == null ? null : Records.FirstOrDefault(r => r.Id == slot.Value.id);
      if (record == null)
        throw new FaultException("No address item of the given id.");
      var chain = Chain(record);
      PoaIdNamePath At(int a_depth) => a_depth < chain.Count ? Item(chain[a_depth]) : null;
      return new ObjectResultOfPoaInfoaWBzfzlh
      {
        Object = new PoaInfo { Province = At(1), District = At(2), Community = At(3), Locality = At(4), Street = At(5) }
      };
    }

    /// <summary>The records from the root down to <paramref name="a_record"/>.</summary>
    private static List<PoaRecord> Chain(PoaRecord a_record)
    {
      var chain = new List<PoaRecord>();
      for (var r = a_record; r != null; r = r.ParentId == 0 ? null : Records.FirstOrDefault(p => p.Id == r.ParentId))
        chain.Insert(0, r);
      return chain;
    }

    private static PoaIdNamePath Item(PoaRecord a_record)
    {
      var chain = Chain(a_record);
      return new PoaIdNamePath
      {
        id = a_record.Id,
        name = a_record.Name,
        idPath = string.Concat(chain.Select(r => r.Id + ",")),
        path = string.Join(", ", chain.Skip(1).Take(chain.Count - 2).Select(r => r.Name))
      };
    }

    /// <summary>The filled levels of an address by depth, each with an id or a name.</summary>
    private static IEnumerable<KeyValuePair<int, PoaIdNamePath>> Slots(PoaInfo a_address)
    {
      if (a_address == null) yield break;
      var slots = new[] { a_address.Province, a_address.District, a_address.Community, a_address.Locality, a_address.Street };
      for (var depth = 1; depth <= slots.Length; depth++)
        if (slots[depth - 1] != null && (slots[depth - 1].id.HasValue || !string.IsNullOrEmpty(slots[depth - 1].name)))
          yield return new KeyValuePair<int, PoaIdNamePath>(depth, slots[depth - 1]);
    }

    /// <summary>The record at the level has the id, or a name beginning with the given one (case aside).</summary>
    private static bool Matches(List<PoaRecord> a_chain, int a_depth, PoaIdNamePath a_slot)
    {
      if (a_depth >= a_chain.Count) return false;
      var record = a_chain[a_depth];
      return a_slot.id.HasValue
        ? record.Id == a_slot.id
        : record.Name.StartsWith(a_slot.name.Trim(), StringComparison.CurrentCultureIgnoreCase);
    }
  }
}
