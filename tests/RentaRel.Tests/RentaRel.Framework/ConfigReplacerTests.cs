/*
 * Tests of ConfigReplacer, which fills placeholders in a config file from an ini file beside it
 * and from environment variables. xUnit creates a new instance for each test, so every test gets
 * its own temporary folder with an app.config whose only setting is {URL}, and the RR020_PORT
 * variable. Dispose removes both. Load writes the ini lines to app.config.ini and loads the
 * config, putting environment variables first in the lookup order.
 */
using System;
using System.IO;
using System.Linq;
using RentaRel.Framework.Environment.Configuration;
using Xunit;

namespace RentaRel.Tests.RentaRelFramework
{
  public class ConfigReplacerTests : IDisposable
  {
    private readonly string m_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cfg020-" + Guid.NewGuid().ToString("N"))).FullName;
    private readonly string m_configPath;

    public ConfigReplacerTests()
    {
      m_configPath = Path.Combine(m_dir, "app.config");
      File.WriteAllText(m_configPath,
        "<configuration><appSettings><add key=\"Url\" value=\"{URL}\" /></appSettings></configuration>");
      // Gives the tests a value that comes only from the environment.
      Environment.SetEnvironmentVariable("RR020_PORT", "5432");
    }

    public void Dispose()
    {
      // Setting null removes the variable, so it cannot reach later tests.
      Environment.SetEnvironmentVariable("RR020_PORT", null);
      Directory.Delete(m_dir, true);
    }

    private ConfigReplacer Load(params string[] a_iniLines)
    {
      File.WriteAllLines(m_configPath + ".ini", a_iniLines);
      var replacer = new ConfigReplacer { EnvReplacerOrder = ConfigReplacer.EnvReplacerOrderEnum.First };
      Assert.True(replacer.Load(m_configPath));
      return replacer;
    }

    [Fact]
    public void PlaceholdersAreFilledFromIniFileAndEnvironment()
    {
      var replacer = Load("[common]", "DB_HOST=db1", "URL=http://{DB_HOST}:{RR020_PORT}/");

      Assert.Equal("http://db1:5432/", replacer.GetMapped("{URL}"));
    }

    [Fact]
    public void EncryptedValueIsDecryptedWithKeyFromIniFile()
    {
      // The key is made from a password and stored in the ini under common.param.security_key, and
      // the value is stored encrypted with that key.
      var key = SecurityOperation.CreateKey("password020");
      var replacer = Load("[common]", "common.param.security_key=" + key, "RR020_SECRET=" + SecurityOperation.Encrypt("secret", key));

      Assert.Equal("secret", replacer.GetMapped("{RR020_SECRET}"));
    }

    [Theory]
    [InlineData("x{MISSING020?}y", "x{MISSING020?}y")]
    [InlineData("${DB_HOST}", "${DB_HOST}")]
    [InlineData("{#IsEmpty({EMPTY}) ? 'none' : {EMPTY}}", "none")]
    [InlineData("{#IsEmpty({DB_HOST}) ? 'none' : {DB_HOST}}", "db1")]
    public void ReferenceForms(string a_text, string a_expected)
    {
      // EMPTY= gives an empty value, so IsEmpty picks 'none'; a trailing ? leaves an unknown key
      // as written, and a $ prefix is not replaced.
      var replacer = Load("[common]", "DB_HOST=db1", "EMPTY=");

      Assert.Equal(a_expected, replacer.GetMapped(a_text));
    }

    [Fact]
    public void SelfReferencingKeyIsReportedAsLoop()
    {
      // A refers to B, and B refers back to A, so resolving never ends without loop detection.
      var replacer = Load("[common]", "A={B}", "B=x{A}");

      var ex = Assert.Throws<ApplicationException>(() => replacer.GetMapped("{A}"));
      Assert.Contains("infinite loop", ex.Message);
    }

    [Fact]
    public void RecheckReportsValueChangedInIniFile()
    {
      var replacer = Load("[common]", "DB_HOST=db1");
      // The ini changes after loading; RecheckConfig must report the old and new value and apply
      // the new one.
      File.WriteAllLines(m_configPath + ".ini", new[] { "[common]", "DB_HOST=db2" });

      var changes = replacer.RecheckConfig();

      var change = Assert.Single(changes.Changes);
      Assert.Equal("db1", change.Key.Value);
      Assert.Equal("db2", change.Value.Value);
      Assert.Equal("db2", replacer.GetMapped("{DB_HOST}"));
    }

    [Fact]
    public void IniChangeIsAppliedAfterSaveAndRestart()
    {
      var replacer = Load("[common]", "URL=http://db1/");
      replacer.Replace();
      replacer.Save();

      // A second replacer over the same files plays the part of a restart; its merged output must
      // carry the new ini value over the one saved before.
      var restarted = Load("[common]", "URL=http://db2/");
      restarted.Replace();
      var merged = new StringWriter();
      restarted.Save(merged);

      Assert.Contains("value=\"http://db2/\"", merged.ToString());
    }

    [Fact]
    public void IniKeysInSecuritySectionAreSensitive()
    {
      // Keys under [security] are flagged as sensitive; keys under [common] are not.
      var replacer = Load("[common]", "A=1", "[security]", "B=2");

      var keys = replacer.GetInitialKeysProvider().GetAllKeysAndValues(true).ToDictionary(k => k.Key, k => k.IsSecuritySensitive);

      Assert.False(keys["A"]);
      Assert.True(keys["B"]);
    }
  }
}
