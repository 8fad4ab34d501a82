/*
 * Tests the composition layer on the Test020 target. Each component logs its Initialize and
 * TearDown to the shared Steps list, so a test can check the order in which the lifecycle manager
 * runs them. Other tests check that a blacklist file hides this assembly from a directory catalog,
 * that a component whose dependency is absent fails, that service metadata needs a target, and
 * that ObjectBuilder scope decides whether resolves share an object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using Xunit;

namespace RentaRel.Tests.RentaRelFramework
{
  #region Parts of the "Test020" target, found by the catalog in the test assembly

  public interface ITest020Configuration
  {
    string Greeting { get; }
  }

  [ApplicationConfigurationMetadata("Test020", typeof(ITest020Configuration))]
  public sealed class Test020Configuration : ITest020Configuration, IApplicationConfiguration
  {
    public string Greeting => "hello";
  }

  public interface ITest020Service
  {
    string Greet();
  }

  [ApplicationServiceExport]
  [ApplicationServiceMetadata("Test020", typeof(ITest020Service), "greeter", Scope.Singleton)]
  public sealed class Test020Service : ITest020Service
  {
    public string Greet() => ObjectBuilder.GetInstance<ITest020Configuration>().Greeting;
  }

  [ApplicationComponentMetadata("Core020", "Test020", ApplicationComponentSource.Core)]
  public sealed class Test020CoreComponent : IApplicationComponent
  {
    /// <summary>
    /// Resolves the greeter service by name, and that service reads the configuration, so "init
    /// core hello" appears only if both were registered before the component started.
    /// </summary>
    public void Initialize() => CompositionTests.Steps.Add("init core " + ObjectBuilder.GetInstance<ITest020Service>("greeter").Greet());
    public void TearDown() => CompositionTests.Steps.Add("down core");
  }

  /// <summary>
  /// The last metadata argument names PluginBase020, which must start before this component and
  /// stop after it.
  /// </summary>
  [ApplicationComponentMetadata("Plugin020", "Test020", ApplicationComponentSource.Plugin, "PluginBase020")]
  public sealed class Test020PluginComponent : IApplicationComponent
  {
    public void Initialize() => CompositionTests.Steps.Add("init plugin");
    public void TearDown() => CompositionTests.Steps.Add("down plugin");
  }

  [ApplicationComponentMetadata("PluginBase020", "Test020", ApplicationComponentSource.Plugin)]
  public sealed class Test020PluginBaseComponent : IApplicationComponent
  {
    public void Initialize() => CompositionTests.Steps.Add("init plugin base");
    public void TearDown() => CompositionTests.Steps.Add("down plugin base");
  }

  #endregion

  [Collection("RentaRel.Framework composition")]
  public class CompositionTests
  {
    /// <summary>
    /// Static and shared by the class; the lifecycle test clears it before it starts.
    /// </summary>
    internal static readonly List<string> Steps = new List<string>();

    [Fact]
    public void LifecycleInitializesTargetInStagesAndTearsDownInReverse()
    {
      Steps.Clear();

      ApplicationLifecycleManager.Instance.Initialize("Test020");
      var afterInit = Steps.ToArray();
      ApplicationLifecycleManager.Instance.Teardown();

      // Configuration and services are registered before the components start; core starts before plugins, and a
      // component's dependency before the component.
      Assert.Equal(new[] { "init core hello", "init plugin base", "init plugin" }, afterInit);
      // Skip(3) drops the three init entries, leaving only the teardown order.
      Assert.Equal(new[] { "down plugin", "down plugin base", "down core" }, Steps.Skip(3));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DirectoryCatalogDropsAssembliesListedInBlacklistFile(bool a_blacklisted)
    {
      var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mef020-" + Guid.NewGuid().ToString("N"))).FullName;
      try
      {
        if (a_blacklisted)
          File.WriteAllLines(Path.Combine(dir, "tests.blacklist.mef"), new[] { "RentaRel.Tests.dll" });
        // The policy reads blacklist files from the temporary directory; the catalog must show
        // Test020CoreComponent only when no file names the test assembly.
        var catalog = new SafeDirectoryCatalog { BlackListPolicy = new TextFilesBlackListPolicy(new[] { dir }) };

        var found = catalog.Parts.Any(p => p.ToString().Contains(nameof(Test020CoreComponent)));

        Assert.Equal(!a_blacklisted, found);
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }

    [Fact]
    public void ComponentWithMissingDependencyFailsTargetInitialization()
    {
      // A catalog holding only the plugin component leaves PluginBase020 unregistered; CleanUp in
      // finally resets the configurator for later tests.
      var catalog = new TypeCatalog(typeof(Test020PluginComponent));
      ApplicationConfigurator.Initialize(catalog);
      try
      {
        var ex = Assert.Throws<ApplicationComponentException>(() => ApplicationComponentManager.InitializeComponents("Test020"));
        Assert.Contains("'PluginBase020' is missing", ex.Message);
      }
      finally
      {
        ApplicationConfigurator.CleanUp();
      }
    }

    [Fact]
    public void ServiceMetadataWithoutTargetIsRejected()
    {
      // A target list with a blank entry must be rejected with ArgumentNullException.
      Assert.Throws<ArgumentNullException>(() => new ApplicationServiceMetadataAttribute(new[] { "Web", " " }, typeof(ITest020Service)));
    }

    [Theory]
    [InlineData(Scope.Singleton, true)]
    [InlineData(Scope.Prototype, false)]
    [InlineData(Scope.PerResolve, false)]
    public void ObjectBuilderScopeDecidesWhetherResolvesShareOneObject(Scope a_scope, bool a_shared)
    {
      // Each scope gets its own registration name, so the three cases do not overwrite one
      // another.
      var name = "scope020-" + a_scope;
      ObjectBuilder.RegisterType<ITest020Service, Test020Service>(name, a_scope);

      Assert.Equal(a_shared, ReferenceEquals(ObjectBuilder.GetInstance<ITest020Service>(name), ObjectBuilder.GetInstance<ITest020Service>(name)));
    }
  }
}
