/*
 * Checks that DictionaryViewCache finds a field's dictionary through the schema of a structure
 * saved in the version server, then lists that dictionary flat and answers category questions by
 * element id. The dictionary provider and the in-memory server are registered in ObjectBuilder
 * first, the structure is saved under a fresh version id, and every cache call names that version
 * and the field path DOC.KIND.
 */
using System;
using System.Linq;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.DictionaryProvider;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.Framework;
using RentaRel.Tests.RentaRelBusinessPlatformCommonWeb;
using RentaRel.VersionServer;
using VTS2.Base.Data;
using VTS2.Profiles.VBP.Data;
using Xunit;
using DictionaryProviderService = RentaRel.Framework.Dictionaries.DictionaryProvider;

namespace RentaRel.Tests.BusinessPlatformDictionaryProvider
{
  /// <summary>
  /// A form's dictionary field: its dictionary found from its data structure's schema, listed, and an element's category.
  /// </summary>
  [Collection("ObjectBuilder")]
  public class DictionaryViewCacheTests
  {
    [Fact]
    public void FieldListsItsDictionaryAndFindsAnElementsCategory()
    {
      var dictionary = new DicCollection();
      var cars = new DicCategory { Name = "Cars" };
      var van = new DicElement { Name = "Van", DisplayValue = "V" };
      cars.Children.Add(van);
      dictionary.Children.AddRange(new DicObject[] { new DicElement { Name = "Truck", DisplayValue = "T" }, new DicElement { DisplayValue = "X", Active = false }, cars });
      ObjectBuilder.RegisterInstance(new DictionaryProviderService(dictionary));
      var schema = new SchemaSpec();
      schema.RootRecord = new RecordSpec(schema, "DOC");
      // The annotation gives the dictionary's own id as both structure and collection, which
      // DicCollection.LoadStructure and FindCollection answer with the dictionary itself.
      schema.RootRecord.ChildRecords.Add(new RecordSpec(schema, "KIND"))
        .SetAnnotation(new AEdmxRec { NavProperty = new EdmxNavProperty { DictionaryStructureId = dictionary.Id, DictionaryCollectionId = dictionary.Id } });
      var server = new InMemoryVersionServer();
      ObjectBuilder.RegisterInstance<IVersionServerService>(server);
      ObjectBuilder.RegisterInstance<IVersionServerBrowser>(server);
      var version = Guid.NewGuid();
      server.Save(new VersionInfo { Id = new VersionId(version), Name = "Doc", Type = "structure" }, new VtsSchemaSpec { WrappedSchemaSpec = schema });
      var cache = new DictionaryViewCache();

      // Expected keys are display values: Truck's T, and Van's V from inside Cars, while the
      // inactive element shown as X is left out.
      Assert.Equal(new[] { "T", "V" }, cache.GetFlatDictionaryElements(version, "DOC.KIND", DictionaryDisplayType.ONLY_VALUE, null).Select(i => i.Key));
      Assert.False(cache.CheckIfCategory(version, "DOC.KIND", van.Id));
      Assert.Equal(cars.Id, cache.GetCategoryIdByElId(version, "DOC.KIND", van.Id));
    }
  }
}
