/*
 * Role of a virtual group node; AggregateVirtualGroupNode puts its name in front of the group name
 * to form the node Id.
 */
namespace RentaRel.archITekt.Sdo.Core.AggregateGroups;

public enum AggregateNodeRole
{
  MainNode,
  Link
}
