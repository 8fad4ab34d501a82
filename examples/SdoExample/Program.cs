/*
 * Runs a console walk-through of the SDO core against a data folder and an output folder taken
 * from the arguments. It creates an SdoSystem that reads its files from the data folder and lists
 * the aggregates, the fields of the Demo data space and every .sdo transformation. It then orders
 * the file aggregates into computation layers. Three in-memory orders pass through input, SDO and
 * output blocks of a package, and the computed discount and net are printed. Finally the
 * Discount.sdo model is saved and the saved text reloaded. The exit code is 1 when chain analysis
 * fails or the run reports errors, otherwise 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.Standalone;
using RentaRel.archITekt.Sdo.Core.Transformations;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode;
using RentaRel.archITekt.Sdo.Core.Transformations.Mappings;
using VTS2.Base.Data;
using VTS2.Core.Blocks;
using VTS2.Core.Blocks.Input;

namespace SdoExample {
  /// <summary>
  /// Runs the main jobs of the SDO core on the files of a folder: loads the data space and the
  /// transformations (a decision table and user C# code), analyses the aggregate chain, runs the
  /// "Pricing" group on in-memory orders inside a VTS2 package through the SDO block, and saves a
  /// transformation back.
  /// </summary>
  public static class Program {
    public static int Main(string[] a_args) {
      // Relative folder arguments resolve against the current directory; by default data is read
      // from a data folder beside the executable and written to sdo-example under the temp folder.
      var dataDir = Path.GetFullPath(a_args.Length > 0 ? a_args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
      var outDir = Path.GetFullPath(a_args.Length > 1 ? a_args[1] : Path.Combine(Path.GetTempPath(), "sdo-example"));
      // The designer models observe changes on the current synchronization context.
      SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());

      Console.WriteLine("SDO files in " + dataDir);
      // File lookups go to the data folder by extension and sub path, and the three type
      // definitions are the transformation kinds the system is given: C# code, mappings and
      // decision tables.
      var system = SdoSystem.Create(new SdoSystemOptions(
        (a_extension, a_subPath) => StandaloneFileProvider.Factory(dataDir, a_extension, a_subPath),
        new ISdoTypeDefinition[] { new CSharpSdo(CSharpOptions.Default), new MappingSdo(), new DecisionTableSdo() }));

      // 1. Load: the aggregate catalogue, the data space and the transformation models.
      var aggregates = system.AllAggregates.ReadAllAsync().Result.OrderBy(i => i.FullPath).ToList();
      Console.WriteLine();
      Console.WriteLine("Aggregates:");
      foreach (var aggregate in aggregates) {
        Console.WriteLine("  " + aggregate.GlobalUniqueId + " [" + aggregate.Class + "] outputs: "
          + string.Join(", ", aggregate.Outputs) + "; reads: " + string.Join(", ", aggregate.Dependencies));
      }
      var space = system.Resolver.SpaceCatalog.Get("Demo");
      var spaceSchema = space.LoadSchema();
      Console.WriteLine();
      Console.WriteLine("Data space " + space.Name + ":");
      foreach (var field in spaceSchema.RootRecord.Records().SelectMany(r => r.Fields)) {
        Console.WriteLine("  " + field.PathFromRoot() + " : " + field.Type + (field.Mandatory ? string.Empty : "?"));
      }
      Console.WriteLine();
      Console.WriteLine("Transformations:");
      var models = new Dictionary<string, SdoRootModel>();
      // Files are sorted by path so the listing order does not depend on the file system; each
      // model is kept by its file name for the save step.
      foreach (var file in Directory.GetFiles(dataDir, "*.sdo").OrderBy(i => i)) {
        var model = SdoLoader.Load(file, "Demo", File.ReadAllText(file), system.Materializer.Materialize, system.Resolver.SpaceCatalog.Get);
        models.Add(Path.GetFileName(file), model);
        Console.WriteLine("  " + Path.GetFileName(file) + ": " + model.Data.GetType().Name + ", data space " + model.DataSpace
          + ", writes under " + model.OutputPath);
      }

      // 2. Analyse: the order in which the aggregates must be computed.
      var fileAggregates = aggregates.Where(i => i.Class == AggregateClass.Aggregate).ToList();
      var chain = system.Resolver.ChainAnalyzer.AnalyzeChain(fileAggregates);
      Console.WriteLine();
      // A null chain value means the analysis failed, and its informations are printed as the
      // reason.
      if (chain.Value == null) {
        Console.WriteLine("Chain analysis failed: " + string.Join("; ", chain.Informations));
        return 1;
      }
      Console.WriteLine("Aggregate chain (inputs: " + string.Join(", ", chain.Value.Input.Distinct()) + "):");
      var layerNumber = 1;
      foreach (var layer in chain.Value.ChainLayer) {
        Console.WriteLine("  layer " + layerNumber++ + ": " + string.Join(", ", layer.Items.Select(i => i.FullPath)));
      }

      // 3. Run the "Pricing" group on in-memory orders: input block -> SDO block -> package output.
      VtsBlockRuntimeDependencies.Setup(system.RuntimeBuilder, system.AllAggregates);
      var package = new PackageContext { Name = "Pricing" };
      var inputSchema = spaceSchema.Clone();
      var orders = package.AddBlock(new MemoryInput { Name = "Orders", Schema = inputSchema.RootRecord });
      // Three sample orders as customer, segment and amount; for example, the first is Acme in
      // segment A for 200.
      foreach (var order in new[] { Tuple.Create("Acme", "A", 200m), Tuple.Create("Globex", "B", 80m), Tuple.Create("Initech", "A", 12.5m) }) {
        var record = new DataRecord(inputSchema.RootRecord);
        record["Customer"] = order.Item1;
        record["Segment"] = order.Item2;
        record["Amount"] = order.Item3;
        orders.Records.Add(record);
      }
      var sdo = package.AddBlock(new SdoBlock { DataSpace = "Demo", Aggregate = @"\Pricing", RootPath = SchemaPath.Root });
      var output = package.AddBlock(new OutputPortBlock { Name = "Result" });
      package.Link(orders.Output, sdo.Input);
      package.Link(sdo.Output, output.Input);
      package.Run();
      Console.WriteLine();
      Console.WriteLine("Run of \\Pricing on " + orders.Records.Count + " orders:");
      foreach (var record in output.Records) {
        // Single throws unless each output record holds exactly one Agregaty child, from which
        // Discount and Net are read.
        var computed = record.Children("Agregaty").Single();
        // The invariant culture keeps a dot as the decimal separator; for example, 12.5 prints as
        // "  12.50" in the seven-wide amount column.
        Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "  {0,-8} segment {1}  amount {2,7:0.00}  discount {3,6:0.00}  net {4,7:0.00}",
          record["Customer"], record["Segment"], record["Amount"], computed["Discount"], computed["Net"]));
      }
      // Errors are checked after printing, so any results still show before the exit code 1.
      if (package.RuntimeErrors.Count > 0) {
        Console.WriteLine("Runtime errors: " + string.Join("; ", package.RuntimeErrors));
        return 1;
      }

      // 4. Save: the decision table goes back to XML, and the saved file loads again.
      Directory.CreateDirectory(outDir);
      // The model is taken by its file name key, so a data folder without Discount.sdo throws
      // KeyNotFoundException here.
      var saved = system.Resolver.Saver.Save(models["Discount.sdo"]);
      var savedFile = Path.Combine(outDir, "Discount.sdo");
      File.WriteAllText(savedFile, saved);
      // Loading the saved text again shows that it parses; each declared aggregate prints its
      // name, or "(file name)" when it has none, with its type and input.
      var reloaded = SdoLoader.LoadFromDescription(File.ReadAllText(savedFile));
      Console.WriteLine();
      Console.WriteLine("Saved " + savedFile + " (" + saved.Length + " characters); it declares: "
        + string.Join(", ", reloaded.Meta.Aggregates.Select(i => (i.Name ?? "(file name)") + " : " + i.Type + " <- " + i.InputXml)));
      return 0;
    }
  }
}
