using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RentaRel.Framework;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Events;
using RentaRel.VersionServer.Integration;
using RentaRel.archITekt.Sdo.Core;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.Standalone;
using RentaRel.archITekt.Sdo.Core.Transformations;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode;
using RentaRel.archITekt.Sdo.Core.Transformations.Mappings;
using VTS2.Base.Data;
using VTS2.Core.Blocks;
using VTS2.Core.Blocks.Input;

namespace RentaRel.Tests.ArchitektSdoCore
{
  /// <summary>
  /// A folder of SDO files written for the tests: the "Demo" data space (Customer, Segment,
  /// Amount), a decision table "Discount" (10% for segment A, 5% for B), user C# code "NetPrice"
  /// (Net = Amount - Discount) and the group "Pricing" of both.
  /// </summary>
  internal static class SdoTestSpace
  {
    public const string DataSpace = @"<Dataspace><PackageContext Name=""Demo"">
  <Block Type=""VTS2.Core.Blocks.OutputPortBlock, VTS2.Core"" Name=""Output"">
    <Record Name=""Demo"">
      <Field Name=""Customer"" Type=""String"" Mandatory=""true"" />
      <Field Name=""Segment"" Type=""String"" Mandatory=""true"" />
      <Field Name=""Amount"" Type=""Decimal"" Mandatory=""true"" />
    </Record>
  </Block>
</PackageContext></Dataspace>";

    public const string DecisionTable = @"<TransformationDescription type=""RentaRel.archITekt.Sdo.Core:RentaRel.archITekt.Sdo.Core.Data.TransformationDescription"">
  <Meta Type=""TableFormData"" DataSpace=""Demo""><Aggregate Name=""Discount"" Type=""Decimal"" Input=""\Amount, \Segment"" /></Meta>
  <Value type=""RentaRel.archITekt.Sdo.Core:RentaRel.archITekt.Sdo.Core.Data.TableFormData"">
    <HorizontalKeys><KeyBinding Name=""Segment"" Direction=""Input"" /></HorizontalKeys>
    <VerticalKeys><KeyBinding Name=""Output"" Direction=""Output"" /></VerticalKeys>
    <Keys>
      <KeyValue Id=""1""><Value type=""String"">A</Value></KeyValue>
      <KeyValue Id=""2""><Value type=""String"">B</Value></KeyValue>
      <KeyValue Id=""3"" DataType=""Decimal""><Value type=""String"">Discount</Value></KeyValue>
    </Keys>
    <Elements>
      <ElementData VerticalKey=""3"" HorizontalKey=""1""><Value>Amount * 0.1</Value></ElementData>
      <ElementData VerticalKey=""3"" HorizontalKey=""2""><Value>Amount * 0.05</Value></ElementData>
    </Elements>
    <VerticalTree>[{""id"":3}]</VerticalTree>
    <HorizontalTree>[{""id"":1},{""id"":2}]</HorizontalTree>
  </Value>
</TransformationDescription>";

    public const string NetPriceCode = @"namespace Demo.Agregaty
{
    public partial class NetPrice
    {
        public virtual decimal Net => Input.Amount - Discount;
    }
}";

    public static string CSharpFile(string a_code, string a_declared) =>
      @"<TransformationDescription type=""RentaRel.archITekt.Sdo.Core:RentaRel.archITekt.Sdo.Core.Data.TransformationDescription"">
  <Meta Type=""CSharpCodeData"" DataSpace=""Demo"">" + a_declared + @"</Meta>
  <Value type=""RentaRel.archITekt.Sdo.Core:RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.CSharpCodeData""><Code><![CDATA[" + a_code + @"]]></Code></Value>
</TransformationDescription>";

    public const string NetDeclared = @"<Aggregate Name=""Net"" Type=""Decimal"" Input=""\Agregaty\Discount, \Amount"" />";

    /// <summary>
    /// User C# code "GrossPrice" (Gross = Amount * 1.23), reading no other aggregate: kept in the
    /// version server only, for the business platform's run-model action.
    /// </summary>
    public const string GrossPriceCode = @"namespace Demo.Agregaty
{
    public partial class GrossPrice
    {
        public virtual decimal Gross => Input.Amount * 1.23m;
    }
}";

    public const string GrossDeclared = @"<Aggregate Name=""Gross"" Type=""Decimal"" Input=""\Amount"" />";

    public const string Group = @"<SdoGroupDefinition type=""RentaRel.archITekt.Sdo.Core:RentaRel.archITekt.Sdo.Core.Data.SdoGroupDefinition"" DataSpace=""Demo"">
  <Aggregates><String>\Agregaty\Discount</String><String>\Agregaty\Net</String></Aggregates>
</SdoGroupDefinition>";

    private static readonly Dictionary<string, string> Sm_files = new Dictionary<string, string> {
      ["Demo.dataspace"] = DataSpace,
      ["Discount.sdo"] = DecisionTable,
      ["NetPrice.sdo"] = CSharpFile(NetPriceCode, NetDeclared),
      ["Pricing.sdogroup"] = Group
    };

    private static readonly Lazy<SdoSystemData> Sm_shared = new Lazy<SdoSystemData>(() => {
      var system = Create(Sm_files, out _);
      // SDO blocks find their builder through a process-wide holder, set up once by the engine
      // started as a host starts it: over the version server, which holds the same files.
      foreach (var file in Sm_files.Concat(new[] { new KeyValuePair<string, string>("GrossPrice.sdo", CSharpFile(GrossPriceCode, GrossDeclared)) }))
      {
        Ids[file.Key] = new VersionId(Guid.NewGuid());
        Server.Save(new VersionInfo(Ids[file.Key], Path.GetExtension(file.Key).TrimStart('.'), "/", Path.GetFileNameWithoutExtension(file.Key)), file.Value);
      }
      RegisterServer();
      Module.Init();
      VtsBlockRuntimeDependencies.AggregateDescriptionSource.ReadAllAsync().Wait();
      return system;
    });

    /// <summary>
    /// The version server of the shared system's engine, and the ids of the standard files in it.
    /// </summary>
    public static readonly InMemoryVersionServer Server = new InMemoryVersionServer(new TestUser { Name = "designer" });

    public static readonly Dictionary<string, VersionId> Ids = new Dictionary<string, VersionId>();

    /// <summary>
    /// Makes <see cref="Server"/> the platform's version server.
    /// </summary>
    public static void RegisterServer()
    {
      ObjectBuilder.RegisterInstance<IVersionServerBrowser>(Server);
      ObjectBuilder.RegisterInstance<IVersionServerContent>(Server);
      ObjectBuilder.RegisterInstance<IVersionServerEvents>(Server);
      ObjectBuilder.RegisterInstance<IVersionServerContextManager>(new TestUser { Name = "designer" });
    }

    /// <summary>
    /// The shared system over the standard files; SDO blocks of any package run with it.
    /// </summary>
    public static SdoSystemData Shared => Sm_shared.Value;

    /// <summary>
    /// A system over <paramref name="a_files"/> (name, content) written to a new folder.
    /// </summary>
    public static SdoSystemData Create(IDictionary<string, string> a_files, out string a_folder)
    {
      var folder = Path.Combine(Path.GetTempPath(), "sdo-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      foreach (var file in a_files)
      {
        File.WriteAllText(Path.Combine(folder, file.Key), file.Value);
      }
      a_folder = folder;
      var system = SdoSystem.Create(new SdoSystemOptions(
        (a_extension, a_subPath) => StandaloneFileProvider.Factory(folder, a_extension, a_subPath),
        new ISdoTypeDefinition[] { new CSharpSdo(CSharpOptions.Default), new MappingSdo(), new DecisionTableSdo() }));
      system.AllAggregates.ReadAllAsync().Wait();
      return system;
    }

    /// <summary>
    /// Runs the aggregate <paramref name="a_aggregate"/> of the shared system on orders
    /// (customer, segment, amount) in a package: input block, SDO block, package output.
    /// </summary>
    public static IReadOnlyList<DataRecord> Run(string a_aggregate, params Tuple<string, string, decimal>[] a_orders)
    {
      var schema = Shared.Resolver.SpaceCatalog.Get("Demo").LoadSchema().Clone();
      var package = new PackageContext { Name = "Test" };
      var input = package.AddBlock(new MemoryInput { Schema = schema.RootRecord });
      foreach (var order in a_orders)
      {
        var record = new DataRecord(schema.RootRecord);
        record["Customer"] = order.Item1;
        record["Segment"] = order.Item2;
        record["Amount"] = order.Item3;
        input.Records.Add(record);
      }
      var sdo = package.AddBlock(new SdoBlock { DataSpace = "Demo", Aggregate = a_aggregate, RootPath = SchemaPath.Root });
      var output = package.AddBlock(new OutputPortBlock());
      package.Link(input.Output, sdo.Input);
      package.Link(sdo.Output, output.Input);
      package.Run();
      return output.Records;
    }
  }

  /// <summary>
  /// The version server context of a designer user.
  /// </summary>
  internal sealed class TestUser : IVersionServerContextManager
  {
    public string Name { get; set; }

    public VersionServerContext GetCurrent() => new VersionServerContext(Name);
  }
}
