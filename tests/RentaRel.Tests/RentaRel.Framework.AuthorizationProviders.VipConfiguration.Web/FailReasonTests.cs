/*
 * Pins the message FailReason.GetErrorMessage returns for each named code, and the
 * ArgumentException, with the value in its text, raised for code 4.
 */
using System;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web.Consts.NotAuthorize;
using Xunit;

namespace RentaRel.Tests.VipConfiguration
{
  public class FailReasonTests
  {
    /// <summary>
    /// The codes are plain ints, so each constant binds to the int parameter.
    /// </summary>
    [Theory]
    [InlineData(FailReason.None, "Token is correct.")]
    [InlineData(FailReason.TokenIsNull, "Token is null.")]
    [InlineData(FailReason.TokenIsEmpty, "Token does not exist or is empty.")]
    [InlineData(FailReason.TokenIsNotValid, "Token is not valid.")]
    public void GetErrorMessage_GivesTheMessageOfTheCode(int a_code, string a_message)
    {
      Assert.Equal(a_message, FailReason.GetErrorMessage(a_code));
    }

    [Fact]
    public void GetErrorMessage_RefusesAnUnknownCode()
    {
      ArgumentException exception = Assert.Throws<ArgumentException>(() => FailReason.GetErrorMessage(4));

      Assert.Equal("UNSUPPORTED ENUM VALUE: 4", exception.Message);
    }
  }
}
