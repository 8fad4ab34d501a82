using System;
using System.ComponentModel.Composition.Hosting;
using MappingsMechanismBLL.Mappings;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Web.Actions.ExecutionContext;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.BusinessPlatform.ModelDesignerPlugin.ActionData.Form;
using RentaRel.BusinessPlatform.ModelDesignerPlugin.Helpers;
using RentaRel.Tests.ArchitektSdoCore;
using RentaRel.Tests.RentaRelBusinessPlatformWorkflow;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Exceptions;
using VTS2.Base.Data;
using VTS2.Base.Data.Map;
using VTS2.Base.Data.Map.Operations;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  /// <summary>
  /// The run-model and run-decision-table actions of a person's form (on a record of PostgreSQL, its name the customer's
  /// segment, its wage the amount) run the SDO files of RentaRel.archITekt.Sdo.Core's test data space kept in the
  /// version server: the decision table "Discount" (10% for segment A) and the user C# model "GrossPrice" (amount and
  /// 23%); the result is written back as the wage; on a form of new data structures the model computes in the form's
  /// record itself.
  /// </summary>
  [Collection("RentaRel.Framework.Mvc web")]
  public class ModelActionsTests {
    private readonly FormRecordActionsTests m_actions;

    public ModelActionsTests() {
      // The site's modeler is made once, over the version server of the SDO engine (started once a process).
      var _ = SdoTestSpace.Shared;
      SdoTestSpace.RegisterServer();
      ModelerHelper.GetModelerFacadeInstance();
      m_actions = new FormRecordActionsTests();
    }

    /// <summary>The action's mappings: the person's name and wage as the segment and amount, the result as the wage.</summary>
    private ModelActionData Data(ModelActionData a_data, string a_result) {
      var model = (a_data as ExecuteModelActionData)?.ModelId ?? ((ExecuteTableActionData)a_data).TableId;
      var person = m_actions.m_forms.m_structure.ToString();
      a_data.MappingsBefore = new MappingsCollectionList { new MappingsCollection {
        new Mapping { SourceDataSource = person, Source = "NAME", Target = "Segment" }, new Mapping { SourceDataSource = person, Source = "WAGE", Target = "Amount" } } };
      a_data.MappingsAfter = new MappingsCollectionList { new MappingsCollection { new Mapping { SourceDataSource = model.ToString(), Source = a_result, Target = "WAGE" } } };
      return a_data;
    }

    /// <summary>Clicks the action on the form of the person A, 200 typed as the wage; gives the form's and the stored wage.</summary>
    private Tuple<object, object> Run(ModelActionData a_data) {
      Tuple<object, object> wages = null;
      m_actions.m_forms.WithPerson("A", id => {
        var viewer = m_actions.Click(a_data, id, "A", a_typedWage: "200");
        wages = Tuple.Create(viewer.View.ActualForm.DataAccess.Element.Get("WAGE"),
          WorkflowDatabase.Scalar($"SELECT WAGE FROM {DataModuleTables.GetTableName(m_actions.m_forms.m_structure)} WHERE ID=@p0", id));
      });
      return wages;
    }

    [Fact]
    public void DecisionTableOnDemandWritesItsResultIntoTheFormsRecord() {
      var wages = Run(Data(new ExecuteTableActionData { TableId = SdoTestSpace.Ids["Discount.sdo"] }, @"Agregaty\Discount"));

      Assert.Equal(20m, Convert.ToDecimal(wages.Item1));
      Assert.Equal(DBNull.Value, wages.Item2);
    }

    [Fact]
    public void DecisionTableWithSaveRunsOnlyWhileTheRecordIsSaved() {
      var wages = Run(Data(new ExecuteTableActionData { TableId = SdoTestSpace.Ids["Discount.sdo"], Save = true }, @"Agregaty\Discount"));

      Assert.Equal(20m, Convert.ToDecimal(wages.Item1));
      Assert.Equal(20m, wages.Item2);
    }

    [Fact]
    public void ModelOnDemandWritesItsResultIntoTheFormsRecord() {
      var wages = Run(Data(new ExecuteModelActionData { ModelId = SdoTestSpace.Ids["GrossPrice.sdo"] }, @"Agregaty\Gross"));

      Assert.Equal(246m, Convert.ToDecimal(wages.Item1));
    }

    [Fact]
    public void ModelOnAFormOfNewDataStructuresComputesInTheFormsRecord() {
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(FormExecutionContextFactory)));
      ApplicationServicesManager.Configure("Web");
      ApplicationConfigurator.CleanUp();
      var space = SdoTestSpace.Shared.Resolver.SpaceCatalog.Get("Demo").LoadSchema().Clone().RootRecord;
      var initial = new SchemaMapInPlace(space.Schema);
      initial.AddOperation(new ResolveFieldValueOperation { SchemaPath = new SchemaPath("Amount"), AnnotationsToSet = { new AConst("200") } });
      var form = new FormDefinition {
        Name = "order", UseNewDataStructures = true, ActionPanelDefinition = new ActionDataPanelDefinition(), DeclaredDataStructure = new VtsSchemaSpec { WrappedSchemaSpec = space.Schema },
        InitialMapping = new VtsSchemaMapInPlace { WrappedMap = initial }, InitialMappingsRecordSpec = space, InitialSchemaExtended = space
      };
      var formId = new VersionId(Guid.NewGuid());
      ((InMemoryVersionServer)ObjectBuilder.GetInstance<IVersionServerContent>()).Save(new VersionInfo { Id = formId, Name = "order", Type = "form" }, form);

      using (RentaRel.Framework.Data.SimpleDataContextManager.CreateScoped()) {
        var viewer = m_actions.m_forms.Shown(formId, 7);
        var data = new ExecuteModelActionData { MappingSource = SdoTestSpace.Ids["GrossPrice.sdo"], InputParametersRoot = new VtsPathWrapper("", space, space), OutputStruct = space };
        new ActionDynamicHandler { ActionData = data }.Invoke(new FormExecutionContext { CurrentPage = viewer.Page, Form = viewer.ActualForm, CallingControl = viewer.ActualForm });

        Assert.Equal(246m, ((DataRecord)viewer.ActualForm.DataAccess.Element).Get(@"Agregaty\Gross"));
      }
    }

    [Fact]
    public void ATableIdNamingNothing_IsRefusedByTheVersionServer() {
      Assert.Throws<VersionNotExistsException>(() => Run(Data(new ExecuteTableActionData { TableId = new VersionId(Guid.NewGuid()) }, @"Agregaty\Discount")));
    }
  }
}
