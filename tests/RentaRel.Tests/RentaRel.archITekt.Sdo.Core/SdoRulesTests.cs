/*
 * Tests the rules behind the SDO jobs by calling each rule directly on small inputs built in the
 * test. They cover running a table job with no matching row, building an aggregate runtime that
 * cannot start, and ordering aggregates into an execution plan. They also cover checking a field's
 * type against a required type, comparing a stored aggregate description with an analysed one, and
 * deciding a field's multiplicity and mandatory flag from a mount point. The last two cover
 * pushing values to several observers and round-tripping a data space file. Each test checks
 * either the result or the wording of the error the rule reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Reactive;
using VTS2.Base.Data;
using VTS2.Base.Data.Types;
using VTS2.Core.Blocks;
using Xunit;

namespace RentaRel.Tests.ArchitektSdoCore
{
  /// <summary>
  /// The rules the SDO jobs rest on and the ways they fail.
  /// </summary>
  public class SdoRulesTests
  {
    [Fact]
    public void RunFailsWhenNoTableRowMatchesTheRecord()
    {
      // The record matches no row of the Pricing table, so the run throws instead of returning a
      // value.
      var error = Assert.Throws<InvalidOperationException>(() => SdoTestSpace.Run(@"\Pricing", Tuple.Create("Umbrella", "C", 10m)));

      Assert.Contains("No formula matching", error.Message);
    }

    /// <summary>
    /// The first case asks for an aggregate that was never declared. The second redeclares Net with
    /// only \Amount as input, and the build reports a dependency. The third swaps in code that
    /// reads Input.Price, and the error names Price.
    /// </summary>
    [Theory]
    [InlineData(@"\Agregaty\Missing", SdoTestSpace.NetDeclared, SdoTestSpace.NetPriceCode, "was not found in the data space")]
    [InlineData(@"\Agregaty\Net", @"<Aggregate Name=""Net"" Type=""Decimal"" Input=""\Amount"" />", SdoTestSpace.NetPriceCode, "dependency")]
    [InlineData(@"\Agregaty\Net", SdoTestSpace.NetDeclared, "namespace Demo.Agregaty { public partial class NetPrice { public virtual decimal Net => Input.Price; } }", "Price")]
    public void RuntimeBuildReportsWhatKeepsTheAggregateFromRunning(string a_aggregate, string a_declared, string a_code, string a_expected)
    {
      // The files are written to a new folder, which is returned in folder and deleted right after
      // the build, before the asserts run.
      var system = SdoTestSpace.Create(new Dictionary<string, string> {
        ["Demo.dataspace"] = SdoTestSpace.DataSpace,
        ["Discount.sdo"] = SdoTestSpace.DecisionTable,
        ["NetPrice.sdo"] = SdoTestSpace.CSharpFile(a_code, a_declared)
      }, out var folder);
      var input = system.Resolver.SpaceCatalog.Get("Demo").LoadSchema().Clone().RootRecord;
      var context = new BuildSchemaContext(new AggregateGlobalId("Demo", a_aggregate), SchemaPath.Root, input);

      // On failure TryBuild returns null and leaves its messages in context.Errors, which the
      // asserts search case-insensitively.
      var runtime = system.RuntimeBuilder.TryBuild(context, new PackageContextHost(new PackageContext()));
      System.IO.Directory.Delete(folder, true);

      Assert.Null(runtime);
      Assert.Contains(context.Errors, i => i.IndexOf(a_expected, StringComparison.OrdinalIgnoreCase) >= 0);
    }

    [Theory]
    [InlineData("plain", null)]
    [InlineData("missing", "Some aggregates were not found")]
    [InlineData("cycle", "Cyclic dependency")]
    public void ExecutionPlanNeedsKnownAggregatesWithoutCycles(string a_case, string a_error)
    {
      // In the plain case First depends on the field \Amount and Second on First. In the missing
      // case First has the Empty class. In the cycle case First depends on Second while Second
      // depends on First.
      var definition = new SdoAggregateDefinition("Demo", "x.sdo", null, @"\Agregaty", @"\", owner => new[] {
        new AggregateDescription("First", owner, a_case == "missing" ? AggregateClass.Empty : AggregateClass.Aggregate) {
          Outputs = new[] { new AggregateOutputDescription("First", AggregateDataTypeInfo.Parse("Decimal")) },
          Dependencies = a_case == "cycle" ? new[] { new AggregateDependency(@"\Agregaty\Second") } : new[] { new AggregateDependency(@"\Amount") }
        },
        new AggregateDescription("Second", owner, AggregateClass.Aggregate) {
          Outputs = new[] { new AggregateOutputDescription("Second", AggregateDataTypeInfo.Parse("Decimal")) },
          Dependencies = new[] { new AggregateDependency(@"\Agregaty\First") }
        }
      });

      var plan = AggregateExecutionAnalyzer.ExecutionPlanOrNull(definition.Aggregates, out var error);

      if (a_error == null)
      {
        // Because Second depends on First, the plan has two one-aggregate layers: First, then
        // Second.
        Assert.Equal(new[] { "First", "Second" }, plan.Layers.Select(i => i.All.Single().Name));
        return;
      }
      Assert.Null(plan);
      Assert.StartsWith(a_error, error);
    }

    /// <summary>
    /// A mandatory Decimal field fits a Decimal requirement whether or not it is mandatory. An
    /// optional field fails a mandatory requirement on nullability, a Long field fails a Decimal
    /// requirement on type, and a String field is accepted where a Long is required.
    /// </summary>
    [Theory]
    [InlineData("Decimal", true, "Decimal", true, null)]
    [InlineData("Decimal", true, "Decimal", false, null)]
    [InlineData("Decimal", false, "Decimal", true, "nullability")]
    [InlineData("Long", true, "Decimal", true, "type")]
    [InlineData("String", true, "Long", true, null)]
    public void FieldAcceptsARequiredTypeOnlyWhenTypeAndNullabilityFit(string a_fieldType, bool a_fieldMandatory, string a_required, bool a_requiredMandatory, string a_problem)
    {
      var field = new FieldSpec { Name = "Amount", Type = VTS2.Base.Data.RecordDefFormat.SchemaXml.TypeFromName(a_fieldType), Mandatory = a_fieldMandatory };
      var required = new Vts2TypeInfo(VTS2.Base.Data.RecordDefFormat.SchemaXml.TypeFromName(a_required), a_requiredMandatory);

      var (compatible, message) = field.CheckTypeCompatibility(required);

      Assert.Equal(a_problem == null, compatible);
      if (a_problem == null)
        Assert.Null(message);
      else
        Assert.Contains(a_problem, message, StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public void DifferencesBetweenStoredAndAnalysedAggregatesAreAllReported()
    {
      var id = new AggregateGlobalId("Demo", @"\Agregaty\Net");
      // The stored description has outputs Net (Decimal) and Old (Long), and depends on \Amount
      // and \Segment.
      var stored = new AggregateSimpleDescription(id,
        new[] { new AggregateOutputDescription("Net", AggregateDataTypeInfo.Parse("Decimal")), new AggregateOutputDescription("Old", AggregateDataTypeInfo.Parse("Long")) },
        new[] { new AggregateDependency(@"\Amount"), new AggregateDependency(@"\Segment") }, @"\Agregaty", null);
      // The analysed one changes Net to Decimal?, replaces Old with New, and replaces \Segment
      // with \Customer.
      var analysed = new AggregateSimpleDescription(id,
        new[] { new AggregateOutputDescription("Net", AggregateDataTypeInfo.Parse("Decimal?")), new AggregateOutputDescription("New", AggregateDataTypeInfo.Parse("Long")) },
        new[] { new AggregateDependency(@"\Amount"), new AggregateDependency(@"\Customer") }, @"\Agregaty", null);

      var differences = analysed.DescribeDifferences(stored).ToList();

      Assert.False(analysed.IsSameAs(stored));
      // The order of outputs and dependencies does not matter to IsSameAs, and neither does the
      // last, text argument.
      Assert.True(stored.IsSameAs(new AggregateSimpleDescription(id, stored.Outputs.Reverse(), stored.Dependencies.Reverse(), @"\Agregaty", "other text")));
      // Five differences: Old removed, New added, Net's type changed, \Segment dropped and
      // \Customer added, each reported separately.
      Assert.Equal(5, differences.Count);
      Assert.Contains(differences, i => i.Contains("Old"));
      Assert.Contains(differences, i => i.Contains("New"));
      Assert.Contains(differences, i => i.Contains("Decimal?"));
      Assert.Contains(differences, i => i.Contains(@"\Segment"));
      Assert.Contains(differences, i => i.Contains(@"\Customer"));
    }

    /// <summary>
    /// From the root, \Amount is single and mandatory. \Lines\Price is multiple because Lines
    /// repeats, but it is single when the mount is \Lines itself. \Header\Note is not mandatory
    /// from the root because Header is optional, even though Note is mandatory.
    /// </summary>
    [Theory]
    [InlineData(@"\", @"\Amount", false, true)]
    [InlineData(@"\", @"\Lines\Price", true, true)]
    [InlineData(@"\Lines", @"\Lines\Price", false, true)]
    [InlineData(@"\", @"\Header\Note", false, false)]
    public void MountPointDecidesMultiplicityAndMandatoryOfAField(string a_mount, string a_field, bool a_multiple, bool a_mandatory)
    {
      var root = VTS2.Base.Data.RecordDefFormat.SchemaXml.Read(System.Xml.Linq.XElement.Parse(@"<Record Name=""Order"">
        <Field Name=""Amount"" Type=""Decimal"" Mandatory=""true"" />
        <Record Name=""Lines"" Multiple=""true"" Mandatory=""true""><Field Name=""Price"" Type=""Decimal"" Mandatory=""true"" /></Record>
        <Record Name=""Header""><Field Name=""Note"" Type=""String"" Mandatory=""true"" /></Record>
      </Record>"));
      var schema = new SchemaSpec(root);
      var mount = root.ResolveRecord(new SchemaPath(a_mount));
      var field = (FieldSpec)root.ResolveElement(new SchemaPath(a_field));

      Assert.Equal(a_multiple, SdoSchemaRules.FindMultiplicity(mount, field));
      Assert.Equal(a_mandatory, SdoSchemaRules.FindIsMandatory(mount, field));
    }

    [Fact]
    public void PushedValueReachesEveryObserverWhenOneStopsOnIt()
    {
      var source = new PushingObservable<int>();
      var first = new List<int>();
      var all = new List<int>();
      // Take(1) completes and drops its subscription while the first value is still being pushed;
      // the second observer must still get both values.
      source.Take(1).Subscribe(first.Add);
      source.Subscribe(all.Add);

      source.Push(1);
      source.Push(2);

      Assert.Equal(new[] { 1 }, first);
      Assert.Equal(new[] { 1, 2 }, all);
    }

    [Fact]
    public void DataSpaceFileKeepsItsTaskAndNeedsAPackage()
    {
      var id = Guid.NewGuid();
      var withTask = DataSpaceModel.Deserialize(new DataSpaceModel(new PackageContext(), id).Serialize());
      // A task id of Guid.Empty comes back from the round trip as a null TaskHierarchyId.
      var emptyTask = DataSpaceModel.Deserialize(new DataSpaceModel(new PackageContext(), Guid.Empty).Serialize());

      Assert.Equal(id, withTask.TaskHierarchyId);
      Assert.Null(emptyTask.TaskHierarchyId);
      // A Dataspace element carrying only a task id, with no package, cannot be deserialized.
      Assert.Throws<InvalidOperationException>(() => DataSpaceModel.Deserialize("<Dataspace TaskHierarchyId=\"" + id + "\" />"));
    }
  }
}
