using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using System.Data;
using System.Linq;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Lists.Export;
using RentaRel.BusinessPlatform.Lists.Export.Output;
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

    [Fact]
    public void ListExportedToCsvHasTheHeadersAndQuotesValuesHoldingASeparator()
    {
      var table = new DataTable();
      table.Columns.Add("NAME");
      table.Rows.Add("Kowalski; Jan");
      var column = new ListData.ColumnInfo("NAME", new VisualColumnDefinition { HeaderText = new ConstantValue<string>("Name") }, null);
      var output = new CsvOutputFile();
      output.Prepare(new ListData(new ListDefinition { Title = new ConstantValue<string>("People") }, table.Rows.Cast<DataRow>(), new[] { column }.ToList(), null, null));
      Assert.Equal("Name\r\n\"Kowalski; Jan\"\r\n".Replace("\r\n", System.Environment.NewLine), output.Content);
      Assert.Equal("People.csv", output.OutputFileName);
    }
  }
}
