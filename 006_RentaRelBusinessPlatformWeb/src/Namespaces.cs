// Namespaces the files of this part import without naming a type from them.
namespace RentaRel.BusinessPlatform.Guts.Settings { }
namespace RentaRel.BusinessPlatform.Core.Resources { }
