/*
 * Fills a FormulaConfiguration with values taken from web forms, so formulas can refer to them by
 * key. The form itself goes under "CurrentRootControl". The form's bound data element goes under
 * the Id of its data source. Any data complex can be added under the version id of its record
 * spec. The class is exported as the web-platform IFormulaConfigurationFiller.
 */
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Web.Formula
{
   [ApplicationServiceExport]
   [PlatformServiceMetadata(PlatformElementType.Web, typeof(IFormulaConfigurationFiller))]
   public class FormsFormulaConfigurationFiller : IFormulaConfigurationFiller
   {
      #region Methods

      public void FillFormulaConfigurationWithCommonValues(IMainForm a_form, FormulaConfiguration a_formulaConfiguration)
      {
         a_formulaConfiguration.SetData("CurrentRootControl", a_form);
      }

      public void FillFormulaConfigurationWithDataElement(IMainForm a_formDefinition, FormulaConfiguration a_formulaConfiguration)
      {
         // When the form has no data source, or it is null, empty or default, nothing is added, so
         // formulas cannot see a data element for this form.
         if (!DynamicValue.IsNullOrEmptyOrDefault(a_formDefinition.DataSource))
         {
            // The key is the Id the data source resolves to, with the form as its formula context.
            // The form must be a WebMainForm, because the direct cast throws InvalidCastException
            // for any other IMainForm.
            a_formulaConfiguration.SetData(a_formDefinition.DataSource.GetValue(a_formDefinition as RentaRel.BusinessPlatform.Common.DynamicValues.IFormulaValueContext).Id, ((WebMainForm)a_formDefinition).DataAccess.Element);
         }
      }

      public void FillFormulaConfigurationWithCustomDataElement(RentaRel.archITekt.Core.Data.IDataElement a_dataElement, FormulaConfiguration a_formulaConfiguration)
      {
         // The element must be an IDataComplex, or the cast throws. Elements whose record specs
         // share a version id overwrite each other's entry in the configuration.
         var id = DmHelper.GetVersionId(((RentaRel.archITekt.Core.Data.IDataComplex)a_dataElement).RecordSpec);
         a_formulaConfiguration.SetData(id, a_dataElement);
      }

      #endregion Methods
   }
}
