using RentaRel.BusinessPlatform.Application.Impl;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformFormsWeb
{
  public class DataValidatorTests
  {
    [Fact]
    public void AMaskedBoxsValueNotFittingItsConfiguredMaskIsRefused()
    {
      var validator = new DataValidator();

      validator.ValidateFieldValue(null, "IDENTITY", "ABC123456", false);
      validator.ValidateFieldValue(null, "ZIP", "123", true);
      Assert.Throws<FieldValidationException>(() => validator.ValidateFieldValue(null, "IDENTITY", "AB1123456", false));
      Assert.Throws<FieldValidationException>(() => validator.ValidateFieldValue(null, "ZIP", "123", false));
    }
  }
}
