using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.DataModule.Web.Filter;
using RentaRel.BusinessPlatform.Forms.Presenter;
using RentaRel.BusinessPlatform.Forms.Tabs;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Adapters;
using RentaRel.BusinessPlatform.Forms.Web.Tabs;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;

namespace RentaRel.BusinessPlatform.Forms.Web.Utility
{
  #pragma warning disable 612
  [Obsolete("Należy używać metod klasy DynamicValue")]
  public static class DynamicValueProxy<T>
  {
    [Obsolete("Należy używać metody TReturn DynamicValue.IsNullOrEmpty()")]
    public static bool IsDynamicValueEmpty( DynamicValue<T> a_value )
    {
      return a_value.IsNullOrEmpty();
    }

    [Obsolete("Należy używać metody TReturn !DynamicValue.IsNullOrEmpty() oraz TReturn DynamicValue.GetValue(IDynamicValueContext)")]
    public static T GetDynamicValue( DynamicValue<T> a_value, IDynamicValueContext a_mainControl )
    {
      // No emptiness check happens here, so pair it with IsDynamicValueEmpty when the value may be
      // unset.
      return a_value.GetValue(a_mainControl);
    }
  }
  #pragma warning restore 612
}
