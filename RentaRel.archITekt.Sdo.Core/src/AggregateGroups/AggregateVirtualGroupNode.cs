/*
 * Wraps an SDO group definition as a virtual node for dependency analysis. The node's inputs are
 * the group's aggregates and its single output is the group name. Its Id joins the role and the
 * group name, so one group can appear as a main node and as a link without the two clashing.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Core.Data;

namespace RentaRel.archITekt.Sdo.Core.AggregateGroups;

public class AggregateVirtualGroupNode : IIdentifiable, INodeDescription
{
  private readonly AggregateNodeRole _role;

  public AggregateVirtualGroupNode(SdoGroupDefinition group, string name, AggregateNodeRole role)
  {
    _role = role;
    Group = group;
    GroupName = name;
    Output = new[] { name };
    // ToList builds a new list, so adding to or removing from group.Aggregates after construction
    // does not change Input.
    Input = group.Aggregates.Select(i => i).ToList();
  }

  public SdoGroupDefinition Group { get; }

  /// <summary>
  /// The role prefix keeps ids distinct: group "A" yields "MainNodeA" as a main node and "LinkA" as
  /// a link.
  /// </summary>
  public string Id => _role.ToString() + GroupName;

  public string GroupName { get; }

  public IReadOnlyCollection<string> Input { get; }
  public IReadOnlyCollection<string> Output { get; }
}
