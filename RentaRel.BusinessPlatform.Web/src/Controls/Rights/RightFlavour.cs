/*
 * Pairs a right definition with a flag marking unsaved role-mapping edits; it is serializable so
 * it can live in control state.
 */
using System;
using RentaRel.BusinessPlatform.Rights.Contracts;

namespace RentaRel.BusinessPlatform.Web.Controls.Rights
{
  [Serializable]
  public class RightFlavour
  {
    public bool IsChanged { get; set; }

    public RightDefinition Right { get; private set; }

    public RightFlavour(RightDefinition a_right)
    {
      Right = a_right;
    }
  }
}
