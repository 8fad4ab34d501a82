using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.BusinessPlatform.Common.ActionFramework
{
  public partial class ActionDynamicHandler
  {
    /// <summary>
    /// The ids of the actions the handler runs: its action's and, for a composite action, those of the actions it
    /// holds.
    /// </summary>
    public IEnumerable<Guid> ActionIds
    {
      get
      {
        if (ActionData == null)
          return Enumerable.Empty<Guid>();
        var inner = (ActionData as ICompositeActionData)?.ActionList ?? new List<ButtonActionData>();
        return new[] { ActionData.Id }.Concat(inner.Where(a => a != null).Select(a => a.Id));
      }
    }
  }
}
