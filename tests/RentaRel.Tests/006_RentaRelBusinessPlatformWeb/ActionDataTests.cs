using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.Framework.Formula;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb
{
  public class ActionDataTests
  {
    private sealed class FormulaContext : IFormulaValueContext
    {
      public FormulaConfiguration Configuration { get; } = new FormulaConfiguration();
    }

    [Fact]
    public void NavigationParametersLeaveOutThoseWithoutAValueOnlyWhenAsked()
    {
      var parameters = new Parameters
      {
        new Parameter { Name = "Kind", Value = new ConstantValue<object>("B") },
        new Parameter { Name = "Owner", Value = new EmptyValue<object>() }
      };
      Assert.Equal(new[] { "Kind" }, parameters.CalculateParams(null, true).Keys);
      Assert.Equal(2, parameters.CalculateParams(null).Count);
    }

    [Fact]
    public void ListSelectedValueIsTheRowTheListActionPublishes()
    {
      var context = new FormulaContext();
      context.Configuration.SetData("SelectedId", "42");
      Assert.Equal(42, new ListSelectedDynamicValue().GetValue(context));
    }
  }
}
