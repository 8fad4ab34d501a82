/*
 * Builds the data validator through the application configurator for the Web target. It then
 * checks mask validation of field values, both with and without allowing values shorter than the
 * mask.
 */
using System.ComponentModel.Composition.Hosting;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Application.Impl;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using RentaRel.Framework;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformFormsWeb
{
  [Collection("ObjectBuilder")]
  public class DataValidatorTests
  {
    [Fact]
    public void TheWebElementsValidatorRefusesAMaskedBoxsValueNotFittingItsConfiguredMask()
    {
      // The catalog holds only DataValidator. CleanUp runs after configuring and before the
      // instance is fetched from ObjectBuilder.
      ApplicationConfigurator.Initialize(new TypeCatalog(typeof(DataValidator)));
      ApplicationServicesManager.Configure("Web");
      ApplicationConfigurator.CleanUp();
      var validator = ObjectBuilder.GetInstance<IDataValidator>();

      validator.ValidateFieldValue(null, "IDENTITY", "ABC123456", false);
      // The short ZIP value passes only because a_allowShorter is true; the same value is refused
      // below when it is false.
      validator.ValidateFieldValue(null, "ZIP", "123", true);
      Assert.Throws<FieldValidationException>(() => validator.ValidateFieldValue(null, "IDENTITY", "AB1123456", false));
      Assert.Throws<FieldValidationException>(() => validator.ValidateFieldValue(null, "ZIP", "123", false));
    }
  }
}
