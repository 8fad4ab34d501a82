/*
 * Checks the VIP domain model rules the services depend on: the password mistakes counter and
 * expiry, unit type validation, hashing of a relation without a master, and domain event
 * registration.
 */
using System;
using System.Collections.Generic;
using Hierarchy.DomainModel;
using Hierarchy.ImportExportStructures;
using RentaRel.Framework.Environment;
using RentaRel.Tests.Account;
using Vip.DomainModel.Account;
using Xunit;

namespace RentaRel.Tests.Hierarchy
{
  /// <summary>
  /// Rules of the VIP domain model the services rest on: password checks, validation, domain events.
  /// </summary>
  public class DomainRuleTests
  {
    private const string PASSWORD = "Zielony-Kot-2024!";

    public DomainRuleTests()
    {
      VipBackEnd.EnsureReady(); // the application clock (DateTimeApp) and the test configuration
    }

    [Fact]
    public void WrongPasswordsUseUpTheMistakesAndARightOneRechargesThem()
    {
      var password = new PasswordAuthentication();
      password.Update(PASSWORD, DateTimeApp.Now.AddDays(1));

      Assert.False(password.Authenticate("zle"));
      // One wrong password lowers the limit to 3, and the right one then restores it to 4.
      Assert.Equal(3, password.MistakesLimit);
      Assert.True(password.Authenticate(PASSWORD));
      Assert.Equal(4, password.MistakesLimit);
      // Four wrong tries use up all 4 mistakes, so the right password is refused next, though
      // LastPasswordValid still shows it matched.
      for (var i = 0; i < 4; i++)
        password.Authenticate("zle");
      Assert.False(password.Authenticate(PASSWORD));
      Assert.True(password.LastPasswordValid);
    }

    [Fact]
    public void AnExpiredPasswordAllowsFourLogInsThenRefusesTheRightOne()
    {
      var password = new PasswordAuthentication();
      // The expiry is one day in the past, so the password is already expired.
      password.Update(PASSWORD, DateTimeApp.Now.AddDays(-1));

      for (var i = 0; i < 4; i++)
        Assert.True(password.Authenticate(PASSWORD));
      // The fifth log-in with the expired password is refused, and changing the password restores
      // access.
      Assert.False(password.Authenticate(PASSWORD));
      Assert.True(password.ChangePassword(PASSWORD, "Nowe-Haslo-2025!", 30));
      Assert.True(password.Authenticate("Nowe-Haslo-2025!"));
    }

    [Fact]
    public void AResetGivesEachAccountANewPasswordOfItsOwn()
    {
      var first = new PasswordAuthentication();
      string password = first.ResetPassword();

      // Resets on two accounts give different passwords, and the first account accepts its own.
      Assert.NotEqual(password, new PasswordAuthentication().ResetPassword());
      Assert.True(first.Authenticate(password));
    }

    [Theory]
    [InlineData("Dział", "D", true)]
    [InlineData("", "D", false)]
    [InlineData("Dział", null, false)]
    public void UnitTypeNeedsNameAndSymbol(string a_name, string a_symbol, bool a_valid)
    {
      Assert.Equal(a_valid, new UnitType(Guid.NewGuid(), a_name, "opis", a_symbol).Validate(false));
    }

    [Fact]
    public void ARootPersonRelationWithNoMasterGoesIntoAHashSet()
    {
      var root = new ImportExportPersonRelation { Master = null, HierarchyID = 1 };
      // The set must hash and compare a relation whose Master is null.
      Assert.Contains(root, new HashSet<ImportExportPersonRelation> { root });
    }

    [Fact]
    public void DomainEventReachesItsHandlersUntilTheRegistrationEnds()
    {
      var raised = 0;
      // Disposing the registration at the end of the using block detaches the handler, so the
      // second Raise leaves the count at 1.
      using (Vip.DomainModel.Events.DomainEvents.AccountNotFound.Register(() => raised++))
        Vip.DomainModel.Events.DomainEvents.AccountNotFound.Raise();
      Vip.DomainModel.Events.DomainEvents.AccountNotFound.Raise();

      Assert.Equal(1, raised);
    }
  }
}
