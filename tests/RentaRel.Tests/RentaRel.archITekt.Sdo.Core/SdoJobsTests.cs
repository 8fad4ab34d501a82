/*
 * Exercises the SDO core as a host uses it on a folder of SDO files. The tests load the aggregate
 * catalogue and data space schema, split an aggregate chain into layers, run a decision table and
 * user C# code in a package, and save a transformation so that it reads back. Most use the lazily
 * built shared system of SdoTestSpace. One writes and deletes its own folder, and one feeds a
 * catalogue whose reading always fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Transformations;
using Xunit;

namespace RentaRel.Tests.ArchitektSdoCore
{
  /// <summary>
  /// The main jobs of the SDO core, run as a host runs them on a folder of SDO files.
  /// </summary>
  public class SdoJobsTests
  {
    [Fact]
    public void LoadsTheCatalogueAndTheDataSpaceFromFiles()
    {
      var system = SdoTestSpace.Shared;

      var aggregates = system.AllAggregates.ReadAll().ToDictionary(i => i.FullPath);

      Assert.Equal(AggregateClass.Aggregate, aggregates[@"\Agregaty\Discount"].Class);
      Assert.Equal(new[] { @"\Amount", @"\Segment" }, aggregates[@"\Agregaty\Discount"].Dependencies.Select(i => i.FullPath));
      // The group file yields a virtual aggregate whose dependants are the two aggregates it
      // lists. The names are sorted because their order is not part of the check.
      Assert.Equal(AggregateClass.Virtual, aggregates[@"\Pricing"].Class);
      Assert.Equal(new[] { "Discount", "Net" }, aggregates[@"\Pricing"].DependantAggregates.Select(i => i.Name).OrderBy(i => i));
      // The data space schema carries the aggregate outputs beside the fields of its package.
      var schema = system.Resolver.SpaceCatalog.Get("Demo").LoadSchema().RootRecord;
      Assert.NotNull(schema.ChildRecords["Agregaty"].Fields["Net"]);
      Assert.NotNull(schema.Fields["Amount"]);
    }

    [Fact]
    public void LoadsEveryAggregateOfAFileWhoseAggregatesListTheirOutputs()
    {
      // One file declares two aggregates, one giving its output as an AggregateOutput element and
      // one as a Type attribute; both must come out of the catalogue.
      var system = SdoTestSpace.Create(new System.Collections.Generic.Dictionary<string, string> {
        ["Demo.dataspace"] = SdoTestSpace.DataSpace,
        ["Prices.sdo"] = SdoTestSpace.CSharpFile(SdoTestSpace.NetPriceCode,
          @"<Aggregate Name=""Net"" Input=""\Amount""><AggregateOutput Name=""Net"" Type=""Decimal"" /></Aggregate><Aggregate Name=""Gross"" Type=""Decimal"" Input=""\Amount"" />")
      }, out var folder);

      var names = system.AllAggregates.ReadAll().Where(i => i.Class == AggregateClass.Aggregate).Select(i => i.Name).OrderBy(i => i).ToList();
      Directory.Delete(folder, true);

      Assert.Equal(new[] { "Gross", "Net" }, names);
    }

    [Fact]
    public void AnalysesTheChainIntoLayers()
    {
      var system = SdoTestSpace.Shared;
      var fileAggregates = system.AllAggregates.ReadAll().Where(i => i.Class == AggregateClass.Aggregate);

      var chain = system.Resolver.ChainAnalyzer.AnalyzeChain(fileAggregates);

      // Net reads \Agregaty\Discount, so Discount forms the first layer and Net the second, with
      // one aggregate in each.
      Assert.Equal(new[] { @"\Agregaty\Discount", @"\Agregaty\Net" }, chain.Value.ChainLayer.Select(i => i.Items.Single().FullPath));
      // Only the data space fields \Amount and \Segment remain as outside inputs; Distinct and
      // OrderBy keep the check free of repeats and order.
      Assert.Equal(new[] { @"\Amount", @"\Segment" }, chain.Value.Input.Distinct().OrderBy(i => i));
    }

    [Fact]
    public void RunsTheDecisionTableAndUserCodeInAPackage()
    {
      var records = SdoTestSpace.Run(@"\Pricing", Tuple.Create("Acme", "A", 200m), Tuple.Create("Globex", "B", 80m));

      // Each output record carries one Agregaty child record holding the computed outputs.
      var computed = records.Select(i => i.Children("Agregaty").Single()).ToList();
      // Acme, segment A: discount 200 * 0.1 = 20.0, net 200 - 20.0 = 180.0; Globex, segment B:
      // discount 80 * 0.05 = 4.00, net 80 - 4.00 = 76.00.
      Assert.Equal(new object[] { 20.0m, 4.00m }, computed.Select(i => i["Discount"]));
      Assert.Equal(new object[] { 180.0m, 76.00m }, computed.Select(i => i["Net"]));
    }

    [Fact]
    public void SavesALoadedTransformationSoThatItLoadsAgain()
    {
      var system = SdoTestSpace.Shared;
      // The model is a designer's: what it posts to its synchronization context runs on its UI
      // thread, here the test thread, which stays busy until the model is disposed.
      var previous = SynchronizationContext.Current;
      SynchronizationContext.SetSynchronizationContext(new BusyUiThread());
      try
      {
        // The model observes its changes until disposed.
        using (var model = SdoLoader.Load(Path.Combine(Path.GetTempPath(), "Discount.sdo"), "Demo", SdoTestSpace.DecisionTable, system.Materializer.Materialize, system.Resolver.SpaceCatalog.Get))
        {
          // Saving turns the live model back into a description. Loading that description checks
          // that data space, aggregate name, inputs and type survive the round trip.
          var saved = SdoLoader.LoadFromDescription(system.Resolver.Saver.Save(model));

          Assert.IsType<DecisionTableModel>(model.Data);
          Assert.Equal("Demo", saved.Meta.DataSpace);
          var aggregate = saved.Meta.Aggregates.Single();
          Assert.Equal("Discount", aggregate.Name);
          Assert.Equal(@"\Amount, \Segment", aggregate.InputXml);
          Assert.Equal("Decimal", aggregate.TypeXml);
        }
      }
      finally
      {
        // Restores the test thread's own context, so later tests on it are not left with one that
        // drops posted work.
        SynchronizationContext.SetSynchronizationContext(previous);
      }
    }

    [Fact]
    public void GivesTheDataSpaceSchemaWhenTheCatalogueFailedToLoad()
    {
      var source = new AggregatesDataSource(new UnreadableCatalogue(), "Demo");

      // Wait returns false after 10 seconds, so a LoadSchema that hangs on the failing catalogue
      // fails the test instead of blocking the run.
      Assert.True(Task.Run(() => source.LoadSchema()).Wait(TimeSpan.FromSeconds(10)));
    }

    /// <summary>
    /// A catalogue loaded in the background whose folder cannot be read.
    /// </summary>
    private sealed class UnreadableCatalogue : IAggregateDescriptionSource, IAsyncSource
    {
      public event EventHandler<EventArgs<AggregateDescription>> AggregateChanged { add { } remove { } }
      public event EventHandler<EventArgs<AggregateDescription>> AggregateRemoved { add { } remove { } }
      /// <summary>
      /// Every read throws, and ReadAllAsync hands that on as a faulted task, while RegisterOnReady
      /// still runs its action on the thread pool.
      /// </summary>
      public IEnumerable<AggregateDescription> ReadAll() => throw new IOException("The catalogue folder cannot be read.");
      public Task<IEnumerable<AggregateDescription>> ReadAllAsync() => Task.Run(ReadAll);
      public AggregateDescription ReadOrNull(AggregateGlobalId a_id) => null;
      public void StartProcessing() { }
      public void RegisterOnReady(Action a_action) => Task.Run(a_action);
      public void Dispose() { }
    }

    /// <summary>
    /// A UI thread that never gets idle while the test runs: posted work is not run.
    /// </summary>
    private sealed class BusyUiThread : SynchronizationContext
    {
      /// <summary>
      /// Posted callbacks are dropped and never run.
      /// </summary>
      public override void Post(SendOrPostCallback a_callback, object a_state) { }
    }
  }
}
