/*
 * Runs a transformation package as a form action on the record of a shown form. The package reads
 * the form's ORDER record, sets GROSS by a formula and hands the record back. The action's output
 * map then sets VAT on the form's record. Every user message goes to this class, which records it,
 * so each test can check both the computed fields and the started and finish messages.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.TransformationServicesPlugin.Actions.FormActions;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using System.ComponentModel.Composition.Hosting;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Common;
using RentaRel.Tests.BusinessPlatformFormsWeb;
using RentaRel.VersionServer;
using VTS2.Base.Data;
using VTS2.Base.Data.Map;
using VTS2.Base.Data.Map.Operations;
using VTS2.Base.Data.RecordDefFormat;
using VTS2.Core.Blocks;
using VTS2.Core.Blocks.Input;
using VTS2.Core.Blocks.Transform;
using Xunit;

namespace RentaRel.Tests.TransformationServicesPluginWeb {
  /// <summary>
  /// RentaRel.BusinessPlatform.TransformationServicesPlugin.Web's run-package action on the record of a form shown by
  /// RentaRel.BusinessPlatform.Forms.Web's viewer, run as the site's form connector runs a form's action.
  /// </summary>
  [Collection("RentaRel.Framework.Mvc web")]
  public class RunPackageFormActionTests : IMessageManager {
    /// <summary>
    /// Every message the action shows, in order; errors and warnings are tagged so an error status
    /// can be told from an info one.
    /// </summary>
    private readonly List<string> m_shown = new List<string>();
    public UserMessageResult ShowError(string a_text) => Show("error: " + a_text);
    public UserMessageResult ShowWarning(string a_text) => Show("warning: " + a_text);
    public UserMessageResult ShowShield(string a_text) => Show(a_text);
    public UserMessageResult ShowInfo(string a_text) => Show(a_text);
    public UserMessageResult ShowQuestion(string a_text) => Show(a_text);
    private UserMessageResult Show(string a_text) { m_shown.Add(a_text); return UserMessageResult.Ok; }

    /// <summary>
    /// The schema shared by the form's record, the package arguments and the package output: an
    /// ORDER record with Id and three decimal amounts.
    /// </summary>
    private static readonly XElement Order = XElement.Parse(@"<Record Name=""ORDER""><Field Name=""Id"" Type=""Long"" /><Field Name=""NET"" Type=""Decimal"" /><Field Name=""GROSS"" Type=""Decimal"" /><Field Name=""VAT"" Type=""Decimal"" /></Record>");

    /// <summary>Runs the package computing the order's GROSS with <paramref name="a_formula"/> on the order form's record (NET 100 by its initial mapping), the action's output map putting VAT beside it; gives the record.</summary>
    private DataRecord RunOn(string a_formula) {
      var forms = new FormTests();
      // Registered before the action runs, so its started and finish messages land in m_shown.
      ObjectBuilder.RegisterInstance<IMessageManager>(this);
      // Composes only the form execution context factory and the action manager helper, configures
      // the Web services from them and clears the configurator; the plugin component then
      // registers its own services.
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(FormExecutionContextFactory), typeof(BusinessPlatform.Web.Actions.ActionManagerHelper)));
      ApplicationServicesManager.Configure("Web");
      ApplicationConfigurator.CleanUp();
      new BusinessPlatform.TransformationServicesPlugin.Web.VtsWebComponent().Initialize();
      var order = new SchemaSpec(SchemaXml.Read(Order)).RootRecord;
      var initial = new SchemaMapInPlace(order.Schema);
      // The initial mapping sets NET to 100 when the form opens, the value every formula here
      // starts from.
      initial.AddOperation(new ResolveFieldValueOperation { SchemaPath = new SchemaPath("NET"), AnnotationsToSet = { new AConst("100") } });
      var form = new FormDefinition {
        Name = "order", UseNewDataStructures = true, ActionPanelDefinition = new ActionDataPanelDefinition(), DeclaredDataStructure = new VtsSchemaSpec { WrappedSchemaSpec = order.Schema },
        InitialMapping = new VtsSchemaMapInPlace { WrappedMap = initial }, InitialMappingsRecordSpec = order, InitialSchemaExtended = order
      };
      var formId = new VersionId(Guid.NewGuid());
      ((InMemoryVersionServer)ObjectBuilder.GetInstance<IVersionServerContent>()).Save(new VersionInfo { Id = formId, Name = "order", Type = "form" }, form);

      // The package takes an ORDER as its arguments, sets GROSS by the given formula in a map
      // block and passes the record out through its output port.
      var package = new PackageContext { Name = "gross", CallArgumentsSchema = new SchemaSpec(SchemaXml.Read(Order)) };
      var arguments = package.AddBlock(new ArgumentsInput());
      var map = package.AddBlock(new MapInPlaceBlock());
      map.MapInPlace.AddOperation(new ResolveFieldValueOperation { SchemaPath = new SchemaPath("GROSS"), AnnotationsToSet = { new AExpression(a_formula) } });
      var output = package.AddBlock(new OutputPortBlock());
      package.Link(arguments.Output, map.Input);
      package.Link(map.Output, output.Input);

      var back = new SchemaMapInPlace(order.Schema);
      // Applied to the form's record after the run, giving VAT = GROSS - NET.
      back.AddOperation(new ResolveFieldValueOperation { SchemaPath = new SchemaPath("VAT"), AnnotationsToSet = { new AExpression("GROSS - NET") } });

      // The form is shown and the action runs inside one scoped data context.
      using (RentaRel.Framework.Data.SimpleDataContextManager.CreateScoped()) {
        // Opens the saved form for element 7.
        var viewer = forms.Shown(formId, 7);
        // Finish statuses are chosen by level: levels 0 to 1 show "computed", and level 2 and
        // above show "failed", which the tests see tagged as an error.
        var data = new RunPackageFormActionData {
          InputParametersRoot = new VtsPathWrapper("", order, order), SubPackage = package, _pkgFacade = { OutputRec = order }, StartedMessage = new ConstantValue<string>("started"),
          OutputMapInPlace = new VtsSchemaMapInPlace { WrappedMap = back },
          FinishStatuses = {
            new FinishStatusInfoDv { StatusName = "OK", LevelMin = 0, LevelMax = 1, Message = new ConstantValue<string>("computed") },
            new FinishStatusInfoDv { StatusName = "ERROR", LevelMin = 2, Message = new ConstantValue<string>("failed") }
          }
        };
        // Runs the action with the shown page and with the form itself as the calling control.
        new ActionDynamicHandler { ActionData = data }.Invoke(new FormExecutionContext { CurrentPage = viewer.Page, Form = viewer.ActualForm, CallingControl = viewer.ActualForm });
        // Clears the current request before the scope ends, so it does not carry into later tests.
        System.Web.HttpContext.Current = null;
        // The form's record after the output map has run.
        return (DataRecord)viewer.ActualForm.DataAccess.Element;
      }
    }

    [Fact]
    public void RunPackageComputesTheFormsRecordAndTellsTheRunsEnded() {
      // NET 100 times 1.23 gives GROSS 123, and the output map then gives VAT 123 - 100 = 23.
      var record = RunOn("NET * 1.23");

      Assert.Equal(123m, record.Get("GROSS"));
      Assert.Equal(23m, record.Get("VAT"));
      Assert.Equal(new[] { "started", "computed" }, m_shown);
    }

    [Fact]
    public void APackageFailingOnTheRecord_IsReportedAsItsErrorStatus() {
      // Dividing by zero fails the run: GROSS stays empty, and the ERROR status message follows
      // the start message as an error.
      var record = RunOn("NET / 0");

      Assert.Null(record.Get("GROSS"));
      Assert.Equal(new[] { "started", "error: failed" }, m_shown);
    }
  }
}
