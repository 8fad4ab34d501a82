/*
 * Builds a JavaScript assignment of localized texts from static Guid properties. Configure must be
 * called once before BuildJavaScript; a second call throws. For each configured item, the public
 * static properties of its type whose names start with any of its patterns are read as Guids. Each
 * Guid is passed with the language to ValueLoader, and the results are collected by property name
 * into a JSON object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
namespace RentaRel.Framework.Mvc.Localization
{
    public class JavaScriptLocalizationConfiguration
    {
        public delegate string LocalizedValueLoader(Guid value, string language);
        public required LocalizedValueLoader ValueLoader { get; init; }
        public required string VariableName { get; init; } = "App_Localization";
        public required IReadOnlyCollection<JavaScriptLocalizationItem> Items { get; init; } = [];

    }

    public class JavaScriptLocalizationItem
    {
        public Type Type { get; }
        public IReadOnlyCollection<string> StartsWithPatterns { get; }

        public JavaScriptLocalizationItem(Type type, params string[] startsWithPatterns)
        {
            Type = type;
            StartsWithPatterns = startsWithPatterns;
        }
    }

    public static class JavaScriptLocalization
    {
        private static JavaScriptLocalizationConfiguration? Configuration;

        public static void Configure(JavaScriptLocalizationConfiguration configuration)
        {
            if (Configuration != null)
                throw new Exception("Localizations were already configured.");
            
            Configuration = configuration;
        }

        public static string BuildJavaScript(string language)
        {
            if (Configuration == null)
                throw new Exception("Localizations wehre not configured.");

            var resource = Configuration.Items
                .SelectMany(item =>
                {
                    var properties = item.Type.GetProperties(BindingFlags.Static | BindingFlags.Public);
                    return item.StartsWithPatterns
                        .SelectMany(pattern => properties.Where(prop => prop.Name.StartsWith(pattern)))
                        .Select(property => new
                        {
                            Name = property.Name,
                            Value = Configuration.ValueLoader((Guid)property.GetValue(null), language)
                        });
                })
                .ToDictionary(property => property.Name, property => property.Value);

            // For example, VariableName App_Localization with one entry gives App_Localization =
            // {"Save":"..."}, with no trailing semicolon.
            return Configuration.VariableName + " = " + JsonConvert.SerializeObject(resource);
        }
    }
}
