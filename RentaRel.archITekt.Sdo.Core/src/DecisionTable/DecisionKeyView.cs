namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
}
