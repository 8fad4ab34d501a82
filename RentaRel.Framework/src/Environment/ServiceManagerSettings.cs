/*
 * Configuration section holding a service's required name and display name, read from the entry
 * assembly's own configuration file.
 */
using System;
using System.Configuration;
using System.Reflection;

namespace RentaRel.Framework.Environment
{
  public class ServiceManagerSettings : ConfigurationSection
  {
    public const string SECTION_NAME = "rentarel.framework.servicemanager";
    
    [ConfigurationProperty("serviceName", IsRequired = true)]
    public string ServiceName
    {
      get
      {
        return (string)base["serviceName"];
      }
    }

    [ConfigurationProperty("serviceDisplayName", IsRequired = true)]
    public string ServiceDisplayName
    {
      get
      {
        return (string)base["serviceDisplayName"];
      }
    }

    public static ServiceManagerSettings GetSettings()
    {
      // Opens the configuration file of the running executable found by its path, so the section
      // must live in that executable's config file.
      System.Configuration.Configuration cfg = ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().Location);

      if (cfg == null)
        throw new ConfigurationErrorsException("No można otworzyć pliku konfiguracyjnego.");
      ConfigurationSection sec = cfg.GetSection(SECTION_NAME);

      // A missing section and a section of the wrong type each raise a
      // ConfigurationErrorsException naming the section, so callers never get null back.
      if (sec == null)
        throw new ConfigurationErrorsException($"Brak sekcji konfiguracyjnej {SECTION_NAME}.");
      ServiceManagerSettings retSec = sec as ServiceManagerSettings;

        if (!(sec is ServiceManagerSettings))
        throw new ConfigurationErrorsException($"Sekcja konfiguracyjna o nazwie {SECTION_NAME} ma niepoprawny typ: {sec.GetType().FullName}");

      return retSec;
    }
  }
}
