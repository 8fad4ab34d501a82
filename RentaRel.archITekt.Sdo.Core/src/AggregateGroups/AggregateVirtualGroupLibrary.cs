/*
 * Builds virtual groups of aggregates from group definition files. Each group's listed member
 * names are resolved against aggregates from a physical group library and a description source,
 * and the group's dependencies and outputs are derived from its members. A catalog keyed by global
 * id holds every known aggregate, with a reverse index from member to containing groups and a
 * lookup of names a group lists that do not yet exist. After the physical library reports ready, a
 * background full load fills the catalog, flags groups in cycles and computes descriptions. Source
 * and file events then update affected groups incrementally under one lock and re-raise
 * AggregateChanged or AggregateRemoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Services;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.AggregateGroups {
  public class AggregateVirtualGroupLibrary : IAggregateDescriptionSource, IDisposable, IAsyncSource {
    /// <summary>
    /// Value stamped as the AggregateType of every virtual group aggregate built in
    /// ReadVirtualGroup.
    /// </summary>
    public static string AggregateType = "AggregateVirtualGroupLibrary";
    private readonly AggregatePhysicalGroupLibrary _groups;
    private readonly IAggregateDescriptionSource _source;
    private readonly IFileProvider _groupFiles;
    private readonly CallWhenReadyHandler _whenReady = new CallWhenReadyHandler();
    private readonly object _lock = new object();
    /// <summary>
    /// Holds non-virtual aggregates from both sources and virtual groups parsed from files, keyed
    /// by global id; every member-name lookup resolves against it.
    /// </summary>
    private readonly Dictionary<AggregateGlobalId, GroupPart> _partsCatalog = new Dictionary<AggregateGlobalId, GroupPart>();
    /// <summary>
    /// Reverse index from a member's id to the ids of virtual groups currently containing it, so a
    /// change to the member can be pushed into those groups.
    /// </summary>
    private readonly Dictionary<AggregateGlobalId, List<AggregateGlobalId>> _virtualParents = new Dictionary<AggregateGlobalId, List<AggregateGlobalId>>();
    /// <summary>
    /// Records which groups name a member id that is not in the catalog yet; it is consulted
    /// whenever an aggregate arrives.
    /// </summary>
    private readonly MissingChildrenLookup _missingChildren = new MissingChildrenLookup();
    /// <summary>
    /// Keyed by the group aggregate's file name, which is how a deleted definition file is traced
    /// back to its group.
    /// </summary>
    private readonly Dictionary<string, GroupPart> _byFileNameGroups = new Dictionary<string, GroupPart>();

    public AggregateVirtualGroupLibrary(AggregatePhysicalGroupLibrary groups, IFileSystemWatch watch, IAggregateDescriptionSource source, IFileProvider groupFiles) {
      _groups = groups;
      _source = source;
      _groupFiles = groupFiles;
      // The full load waits for the physical library and runs on a thread pool task; a failure
      // goes to _whenReady instead of SetAsReady.
      _groups.RegisterOnReady(() => {
        Task.Run(() => {
          try {
            FullLoad();
          } catch (Exception ex) {
            _whenReady.SetException(ex);
            return;
          }
          _whenReady.SetAsReady();
        });
      });

      // Both sources share one handler, so a change from either is treated the same way.
      _groups.AggregateChanged += OnComposingAggregateChanged;
      _source.AggregateChanged += OnComposingAggregateChanged;

      _groups.AggregateRemoved += OnComposingAggregateRemoved;
      _source.AggregateRemoved += OnComposingAggregateRemoved;

      _groupFiles.FileChanged += OnGroupDefinitionChanged;
      _groupFiles.FileDeleted += OnGroupDefinitionRemoved;

      // Refreshes and imports rerun the same load as startup, synchronously on the raising thread.
      watch.FileTreeRefreshed += OnFileTreeRefreshed;
      watch.FilesImported += OnFileTreeRefreshed;
    }

    /// <summary>
    /// Only forwards the call; readiness of the physical library then triggers FullLoad through the
    /// callback registered in the constructor.
    /// </summary>
    public void StartProcessing() {
      _groups.StartProcessing();
    }

    public void RegisterOnReady(Action action) {
      _whenReady.Register(action);
    }

    private void OnFileTreeRefreshed(object sender, EventArgs e) {
      FullLoad();
    }  
    
    private void OnGroupDefinitionRemoved(object sender, RentaRel.archITekt.Sdo.Api.EventArgs<string> e) {
      lock (_lock) {
        var group = _byFileNameGroups.GetIfPresent(e.Value);
        if (group is null) {
          return;
        }

        _byFileNameGroups.Remove(e.Value);
        // Unlink the group from each member's parent list so later member changes no longer reach
        // it.
        foreach (var member in group.Aggregate.DependantAggregates) {
          _virtualParents.GetIfPresent(member.GlobalUniqueId)?.Remove(group.Aggregate.GlobalUniqueId);
        }
        // Treats the deleted group as a removed member: groups nesting it are re-resolved, find it
        // missing and get the Dependencies flag.
        OnComposingAggregateRemovedInternal(group.Aggregate);
        _partsCatalog.Remove(group.Aggregate.GlobalUniqueId);
        RecalculateCycle();

        AggregateRemoved?.Invoke(this, new RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription>(group.Aggregate));
      }
    }

    private void OnGroupDefinitionChanged(object sender, RentaRel.archITekt.Sdo.Api.EventArgs<FileContent> e) {
      lock (_lock) {
        // When a virtual group with the same id already exists, its member list is carried over so
        // UpdateDependantAggregates can first unlink those old members from _virtualParents before
        // resolving the new inputs.
        var group = ReadVirtualGroup(e.Value);
        _byFileNameGroups[group.Aggregate.FileName] = group;
        var previous = _partsCatalog.GetIfPresent(group.Aggregate.GlobalUniqueId);
        if (previous is { IsVirtualGroup: true }) {
          group.Aggregate.DependantAggregates = previous.Aggregate.DependantAggregates;
        }

        UpdateDependantAggregates(group);

        RecalculateDescription(group.Aggregate);
        // Pushes the edited group into groups that already nest it or were waiting for it as a
        // missing member.
        OnComposingAggregateChangedInternal(group.Aggregate);

        _partsCatalog[group.Aggregate.GlobalUniqueId] = group;

        RecalculateCycle();

        AggregateChanged?.Invoke(this, new RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription>(group.Aggregate));
      }
    }
    
    /// <summary>
    /// Compares cycle flags before and after over virtual aggregates only; just those whose cycle
    /// membership changed are toggled, recalculated and announced.
    /// </summary>
    private void RecalculateCycle() {
      var oldCycle = _partsCatalog.Values
        .Select(i => i.Aggregate)
        .Where(i => i.Class == AggregateClass.Virtual && i.Status.HasFlag(AggregateStatus.Cycle))
        .ToList();
      
      var newCycle = _partsCatalog.Values
        .Select(i => i.Aggregate)
        .Where(i => i.Class == AggregateClass.Virtual)
        .FindCycledDependantNodes()
        .ToHashSet();

      foreach (var agg in oldCycle.Where(i => !newCycle.Contains(i))) {
        // XOR clears the flag here because oldCycle only contains aggregates that have it set.
        agg.Status ^= AggregateStatus.Cycle;
        RecalculateDescription(agg);
        AggregateChanged?.Invoke(this, new RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription>(agg));
      }
      
      foreach (var agg in newCycle.Where(i => !i.Status.HasFlag(AggregateStatus.Cycle))) {
        agg.Status |= AggregateStatus.Cycle;
        RecalculateDescription(agg);
        AggregateChanged?.Invoke(this, new RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription>(agg));
      }
    }

    private void OnComposingAggregateRemoved(object sender, RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription> e) {
      var aggregate = e.Value;
      lock (_lock) {
        OnComposingAggregateRemovedInternal(aggregate);
      }
    }

    /// <summary>
    /// Caller holds _lock. Each containing group is re-resolved; since the aggregate is already
    /// gone from the catalog, the group records it as missing and picks it up again if it
    /// reappears.
    /// </summary>
    private void OnComposingAggregateRemovedInternal(AggregateDescription aggregate) {
      _partsCatalog.Remove(aggregate.GlobalUniqueId);

      var enumerable = _virtualParents.GetIfPresent(aggregate.GlobalUniqueId);
      // ToList snapshots the parent ids because UpdateDependantAggregates edits that same list;
      // the catalog indexer throws if a parent id is absent.
      foreach (var part in (enumerable ?? Enumerable.Empty<AggregateGlobalId>()).ToList().Select(i => _partsCatalog[i])) {
        UpdateDependantAggregates(part);
        RecalculateDescription(part.Aggregate);

        AggregateChanged?.Invoke(this, new RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription>(part.Aggregate));
      }
    }

    private void OnComposingAggregateChanged(object sender, RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription> e) {
      var aggregate = e.Value;
      lock (_lock) {
        var part = _partsCatalog.GetIfPresent(aggregate.GlobalUniqueId);
        if (part is not null && part.IsVirtualGroup) { 
          throw new InvalidOperationException("Received an aggregate change notification for an aggregate marked as a virtual group. Most likely it meanse there is a name collision. Simple aggregates and virtual aggregate groups should be named differently. You should not be able to create a group with colliding name.");
        }

        OnComposingAggregateChangedInternal(aggregate);
        // Stored after containing groups are updated, replacing any earlier non-virtual entry with
        // the same id.
        _partsCatalog[aggregate.GlobalUniqueId] = GroupPart.ForNonVirtual(aggregate);
      }
    }

    /// <summary>
    /// Caller holds _lock. Groups that already contain the aggregate get the new instance swapped
    /// in; groups waiting on it as missing get it inserted and lose one missing entry.
    /// </summary>
    private void OnComposingAggregateChangedInternal(AggregateDescription aggregate) {
      var id = aggregate.GlobalUniqueId;
      var enumerable = _virtualParents.GetIfPresent(id);
      foreach (var group in (enumerable ?? Enumerable.Empty<AggregateGlobalId>())
               .ToList()
               .Select(i => _partsCatalog[i].Aggregate)
               ) {
        InsertChildIntoAggregate(group, aggregate);

        AggregateChanged?.Invoke(this, new RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription>(group));
      }

      // Waiting parents that are not in the catalog are skipped.
      var missingChildren = _missingChildren.ParentsForChild(id)
        .Select(i => _partsCatalog.GetIfPresent(i)?.Aggregate)
        .Where(i => i is not null);

      foreach (var child in missingChildren) {
        InsertChildIntoAggregate(child, aggregate);
        _missingChildren.RemoveMissingChild(child.GlobalUniqueId, id);

        if (!_missingChildren.HasMissingChildren(child.GlobalUniqueId)) {
          // UpdateDependantAggregates set the Dependencies flag when it recorded the missing
          // member, so XOR clears it once the last one arrives.
          child.Status ^= AggregateStatus.Dependencies;
        }

        AggregateChanged?.Invoke(this, new RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription>(child));
      }
    }

    private static void InsertChildIntoAggregate(AggregateDescription parent, AggregateDescription aggregate) {
      if (parent.Class != AggregateClass.Virtual) {
        throw new InvalidOperationException(
          $"Aggregates can be inserted only into vierual groups (got {parent.Class}). Most likely there is a name collision between aggregates.");
      }

      // Replacement is by id and appends at the end: members [A, B] with a new B give [A, B].
      parent.DependantAggregates = parent.DependantAggregates
        .Where(i => i.GlobalUniqueId != aggregate.GlobalUniqueId) // ensure that if there are already such element it will be replaced
        .ConcatOne(aggregate).ToList();

      RecalculateDescription(parent);
    }

    /// <summary>
    /// Dependencies are the deduplicated union of the members' dependencies, or empty while the
    /// group is flagged as a cycle.
    /// </summary>
    private static void RecalculateDescription(AggregateDescription parent) {
      if (parent.Class != AggregateClass.Virtual) {
        throw new InvalidOperationException($"Only virtual groups content can be updated (got {parent.Class}).");
      }

      parent.Dependencies = parent.Status.HasFlag(AggregateStatus.Cycle)
        ? Array.Empty<AggregateDependency>()
        : parent.DependantAggregates
          .SelectMany(i => i.Dependencies)
          .Distinct()
          .ToList();
      // Outputs are still computed in a cycle: every aggregate Flatten yields for each member
      // contributes outputs, and the first output per name wins.
      parent.Outputs = parent.DependantAggregates
        .SelectMany(i => i.Flatten())
        .SelectMany(i => i.Outputs)
        .DistinctBy(i => i.Name)
        .ToList();
    }

    /// <summary>
    /// Non-virtual aggregates load from _source, then _groups, which overwrites on equal ids;
    /// groups from files then overwrite any entry with the same id.
    /// </summary>
    private void FullLoad() {
      lock (_lock) {
        foreach (var aggregate in _source.ReadAll()) {
          _partsCatalog[aggregate.GlobalUniqueId] = GroupPart.ForNonVirtual(aggregate);
        }
        foreach (var aggregate in _groups.ReadAll()) {
          _partsCatalog[aggregate.GlobalUniqueId] = GroupPart.ForNonVirtual(aggregate);
        }

        foreach (var part in _groupFiles.LoadAll().Select(ReadVirtualGroup)) {
          _partsCatalog[part.Aggregate.GlobalUniqueId] = part;
          _byFileNameGroups[part.Aggregate.FileName] = part;
        }

        var map = _partsCatalog.Values
          .Where(i => i.IsVirtualGroup)
          .ToList();
        
        // All groups are resolved before any description is computed, so nested group references
        // are in place.
        foreach (var part in map) {
          UpdateDependantAggregates(part);
        }

        // The graph covers groups only, following member edges just to aggregates of class
        // Virtual.
        var nodes = map
          .Select(i => i.Aggregate)
          .ToNodesByDependantNodes(i => i.Class == AggregateClass.Virtual)
          .ToList();

        // Cycle members are flagged first so their Dependencies come out empty.
        foreach (var node in nodes
                   .FindCycledNodes()
                   .Unwrap()) {
          node.Status = node.Status | AggregateStatus.Cycle;
          RecalculateDescription(node);
        }

        // Groups outside cycles are recalculated in the reverse of the order TopologicalSort
        // yields; a group reads its members' current Dependencies and Outputs, so this order
        // decides which nested groups are already up to date.
        foreach (var node in nodes
                   .Where(i => !i.Value.Status.HasFlag(AggregateStatus.Cycle))
                   .TopologicalSort()
                   .Unwrap()
                   .Reverse()
                   ) {
          RecalculateDescription(node);
        }
      }
    }

    /// <summary>
    /// Rebuilds a group's members from its Inputs names within the group's data space; the old
    /// members are unlinked from the reverse index first.
    /// </summary>
    private void UpdateDependantAggregates(GroupPart part) {
      if (!part.IsVirtualGroup) {
        throw new InvalidOperationException("Only virtual groups content can be updated.");
      }

      var dataSpace = part.Aggregate.DataSpace;
      var groupId = part.Aggregate.GlobalUniqueId;

      foreach (var agg in part.Aggregate.DependantAggregates) {
        var list = _virtualParents.GetIfPresent(agg.GlobalUniqueId);
        list?.Remove(groupId);
      }

      // Example: Inputs ["X", "Y"] with only X in the catalog gives members [X], records Y as
      // missing and sets the Dependencies flag.
      part.Aggregate.DependantAggregates = part.Inputs
        .Select(i => _partsCatalog.GetIfPresent(new AggregateGlobalId(dataSpace, i))?.Aggregate)
        .Where(i => i is not null)
        .ToList()!;

      foreach (var agg in part.Aggregate.DependantAggregates) {
        var list = _virtualParents.GetOrAddNew(agg.GlobalUniqueId);
        list.Add(groupId);
      }

      var missing = part.Inputs
        .Select(i => new AggregateGlobalId(dataSpace, i))
        .Where(i => !_partsCatalog.ContainsKey(i)).ToList();
      
      // This step never clears the Dependencies flag; only the arrival of the last missing member
      // does.
      if (missing.Count == 0) {
        return;
      }

      part.Aggregate.Status |= AggregateStatus.Dependencies;
      foreach (var child in missing) {
        _missingChildren.AddMissingChild(groupId, child);
      }
    }

    /// <summary>
    /// Catalog entry that is either a virtual group carrying its parsed definition, or a wrapper
    /// around a non-virtual aggregate.
    /// </summary>
    private class GroupPart {
      private readonly SdoGroupDefinition? _virtualDefinition;

      private GroupPart(SdoGroupDefinition virtualDefinition, AggregateDescription aggregate) {
        _virtualDefinition = virtualDefinition;
        Aggregate = aggregate;
      }

      private GroupPart(AggregateDescription aggregate) {
        Aggregate = aggregate;
      }

      public AggregateDescription Aggregate { get; }
      public bool IsVirtualGroup { get; private set; }

      /// <summary>
      /// Virtual groups take names from their definition; other entries use the full paths of their
      /// current members.
      /// </summary>
      public IEnumerable<string> Inputs
        => _virtualDefinition?.Aggregates.Select(i => i).ToList()
           ?? Aggregate.DependantAggregates.Select(i => i.FullPath).ToList();

      public static GroupPart ForNonVirtual(AggregateDescription physicalGroup) {
        return new GroupPart(physicalGroup);
      }

      public static GroupPart ForVirtualGroup(SdoGroupDefinition virtualDefinition, AggregateDescription aggregate) {
        return new GroupPart(virtualDefinition, aggregate){IsVirtualGroup = true};
      }
    }

    public event EventHandler<RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription>>? AggregateChanged;
    public event EventHandler<RentaRel.archITekt.Sdo.Api.EventArgs<AggregateDescription>>? AggregateRemoved;
    /// <summary>
    /// Returns at once when ready; otherwise a reset event signalled by _whenReady is awaited, and
    /// the IsSet check skips the wait if it was already set.
    /// </summary>
    public async Task<IEnumerable<AggregateDescription>> ReadAllAsync() {
      if (_whenReady.IsReady) {
        return ReadAll();
      }
      var resetEvent = new ManualResetEventSlim(false);
      _whenReady.Register(() => resetEvent.Set());
      if (!resetEvent.IsSet) {
        await resetEvent.WaitHandle.AsTask();
      }
      return ReadAll();
    }

    /// <summary>
    /// Returns a list snapshot of virtual groups taken under the lock, holding the same aggregate
    /// objects the handlers keep updating.
    /// </summary>
    public IEnumerable<AggregateDescription> ReadAll() {
      lock (_lock) {
        return _partsCatalog.Values
          .Where(i => i.IsVirtualGroup)
          .Select(i => i.Aggregate)
          .ToList();
      }
    }

    /// <summary>
    /// Ids of non-virtual aggregates return null.
    /// </summary>
    public AggregateDescription? ReadOrNull(AggregateGlobalId id) {
      lock (_lock) {
        var gr = _partsCatalog.GetIfPresent(id);
        return gr is {IsVirtualGroup: true}
          ? gr.Aggregate
          : null;
      }
    }

    /// <summary>
    /// Detaches the handlers from both sources and from the group files.
    /// </summary>
    public void Dispose() {
      _groups.AggregateChanged -= OnComposingAggregateChanged;
      _source.AggregateChanged -= OnComposingAggregateChanged;
      _groups.AggregateRemoved -= OnComposingAggregateRemoved;
      _source.AggregateRemoved -= OnComposingAggregateRemoved;
      _groupFiles.FileChanged -= OnGroupDefinitionChanged;
      _groupFiles.FileDeleted -= OnGroupDefinitionRemoved;
    }
    
    /// <summary>
    /// Runs the content through XmlUpgrade and builds one Virtual aggregate named after the file
    /// without extension, with empty members, outputs and dependencies until
    /// UpdateDependantAggregates and RecalculateDescription fill them.
    /// </summary>
    private static GroupPart ReadVirtualGroup(FileContent content) {
      var definition = XmlUpgrade.Upgrade(content.Content)
        .Deserialize<SdoGroupDefinition>();

      var dataSpace = definition.DataSpace;

      var sdoAggregateDefinition = new SdoAggregateDefinition(dataSpace, content.StorageId, content.VersionStorageInfo, "\\", "\\", owner => new[] {
        new AggregateDescription(content.FileNameWithoutExt, owner, AggregateClass.Virtual) {
          AggregateType = AggregateType,
          DependantAggregates = Array.Empty<AggregateDescription>(),
          Outputs = Array.Empty<AggregateOutputDescription>(),
          Dependencies = Array.Empty<AggregateDependency>(),
        }
      });
      
      return GroupPart.ForVirtualGroup(definition, sdoAggregateDefinition.Aggregates.Single());
    }
  }
}
