using System;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformFormsWeb
{
  /// <summary>
  /// RentaRel.BusinessPlatform.Forms.Web's yes/no drop-down of a form: the posted value becomes the field's value.
  /// </summary>
  public class BoolDropDownListTests
  {
    private static bool? Posted(string a_value) => new BoolDropDownList { Text = a_value }.TypedValue;

    [Fact]
    public void PostedValue_TrueFalseOneZeroAnyCase_EmptyIsNoChoice_OtherTextIsRefused()
    {
      Assert.True(Posted("True"));
      Assert.True(Posted("1"));
      Assert.False(Posted("FALSE"));
      Assert.False(Posted("0"));
      Assert.Null(Posted(""));
      Assert.Throws<FormatException>(() => Posted("yes"));
    }
  }
}
