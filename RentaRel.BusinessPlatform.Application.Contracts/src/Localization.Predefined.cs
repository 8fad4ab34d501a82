using System;
using System.Resources;

namespace RentaRel.BusinessPlatform.Application.Contracts {
  public partial class Localization {
    private static readonly ResourceManager sm_predefined =
      new ResourceManager("RentaRel.BusinessPlatform.Application.Contracts.Localization.Predefined", typeof(Localization).Assembly);

    /// <summary>
    ///   The predefined text with the id <paramref name="a_key"/> (e.g. <c>Core.VersionServer.Predefined.System.Loc</c>),
    ///   in <see cref="Culture"/>; the id itself when there is no such text.
    /// </summary>
    public static string Get(Guid a_key) => sm_predefined.GetString(a_key.ToString(), Culture) ?? a_key.ToString();
  }
}
