// Namespaces the files of this project import without naming a type from them.
namespace RentaRel.BusinessPlatform.Lists.Web.DynamicValues { }
namespace RentaRel.BusinessPlatform.Lists.Web.Log { }
namespace RentaRel.BusinessPlatform.Lists.UserColumn { }
namespace RentaRel.BusinessPlatform.Lists.ElementSelection { }
namespace RentaRel.BusinessPlatform.Lists.ActionData.AddFormParameter { }
namespace RentaRel.BusinessPlatform.Lists.Interfaces { }
namespace RentaRel.BusinessPlatform.Lists.Formula { }
namespace RentaRel.BusinessPlatform.Lists.Filters.ConditionedFilter.Interfaces { }
namespace RentaRel.BusinessPlatform.Common.Core { }
namespace VTS2.Base.ValueType { }
