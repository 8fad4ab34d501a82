/*
 * Tests of diagnostics, of choosing the App implementation and of the application clock.
 * AppSettingsChecks supplies two checks: one for SystemTimeZone and one for RR020_MISSING, a
 * setting that is not present. The tests expect the first to pass and the second to fail.
 */
using System;
using System.Linq;
using RentaRel.Framework;
using RentaRel.Framework.Environment;
using RentaRel.Framework.Environment.Diagnostics;
using RentaRel.Framework.Environment.Diagnostics.Impl;
using Xunit;

namespace RentaRel.Tests.RentaRelFramework
{
  public class EnvironmentTests
  {
    private sealed class AppSettingsChecks : IDiagnosableFactory
    {
      public System.Collections.Generic.IEnumerable<IDiagnosable> Create(int a_level) =>
        new IDiagnosable[] { new AppSettingsCheck("SystemTimeZone"), new AppSettingsCheck("RR020_MISSING", false) };
    }

    [Fact]
    public void DiagnosticsRunTheRegisteredChecks()
    {
      // Registered as a named singleton so the initializer finds the factory; one failing check is
      // enough to make IsDiagnosedOk false.
      ObjectBuilder.RegisterInstance(typeof(IDiagnosableFactory), "test020", new AppSettingsChecks(), Scope.Singleton);
      var initializer = new DiagnosticsInitializer();

      initializer.InitAndSet();

      Assert.False(initializer.IsDiagnosedOk);
    }

    [Fact]
    public void DiagnosticTextSummarizesResultsInPolish()
    {
      var diagnoser = new Diagnoser();
      diagnoser.AddFactory(new AppSettingsChecks());
      var formatter = new SimpleTextResultFormatter();

      // The error callback rethrows, so any exception during diagnosis fails the test; progress
      // reports are ignored.
      var results = diagnoser.Run(formatter, a_ex => throw a_ex, (a_done, a_all, a_text) => { });

      Assert.Equal("Ok,Error", string.Join(",", results.Select(r => r.Status).OrderBy(s => s)));
      // The summary counts all 2 messages: 1 correct, 0 warnings and 1 error.
      Assert.StartsWith("PODCZAS DIAGNOSTYKI WYSTĄPIŁY BŁĘDY! Komunikaty: wszystkich 2, poprawnych 1, ostrzeżeń 0, błędów 1.", formatter.FormattedDiagnostic);
      Assert.Contains("Parametr RR020_MISSING nie został odnaleziony w konfiguracji.", formatter.FormattedDiagnostic);
    }

    /// <summary>
    /// SingletonFor keeps this class from being chosen, so App.Instance must be MainApp.
    /// </summary>
    [SingletonFor]
    public class TestApp : App { }

    public class MainApp : App { }

    [Fact]
    public void AppInstanceIsTheImplementationWithoutSingletonFor()
    {
      Assert.IsType<MainApp>(App.Instance);
    }

    [Fact]
    public void AppCodeBaseDirIsTheFolderOfItsAssembly()
    {
      Assert.Equal(System.IO.Path.GetDirectoryName(typeof(MainApp).Assembly.Location), App.Instance.GetCodeBaseDir());
    }

    [Fact]
    public void ApplicationClockRunsInConfiguredZone()
    {
      var local = new DateTime(2024, 7, 1, 12, 0, 0, DateTimeKind.Unspecified);

      // The application clock must stay within 5 seconds of the local clock. A value with an
      // unspecified kind is converted as local time, and a UTC value stays UTC.
      Assert.InRange(DateTimeApp.Now - DateTime.Now, TimeSpan.FromSeconds(-5), TimeSpan.FromSeconds(5));
      Assert.Equal(TimeZoneInfo.ConvertTimeToUtc(local, TimeZoneInfo.Local), local.ToUniversalTimeApp());
      Assert.Equal(DateTimeKind.Utc, DateTime.UtcNow.ToUniversalTimeApp().Kind);
    }
  }
}
