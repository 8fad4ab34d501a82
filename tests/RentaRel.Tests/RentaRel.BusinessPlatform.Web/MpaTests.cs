/*
 * Seeds the address-service client's static record list with a small tree of address records. It
 * then queries that list through MpaServiceProxy to check how a zip lookup and a filtered hint
 * build their element levels and ancestor paths. The list is static and shared by both tests, so
 * each test clears it before seeding its own records.
 */
using System.Linq;
using RentaRel.BusinessPlatform.Common.MPA.Service;
using RentaRel.BusinessPlatform.Common.MPA.Service.Enum;
using RentaRel.BusinessPlatform.Common.MPA.Service.Utils;
using RentaRel.BusinessPlatform.Web.Services.Mpa;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformWeb {
  public class MpaTests {
    /// <summary>
    /// Each record links to its parent by id and is typed by the guid converted from its address
    /// type; only street records get a zip code.
    /// </summary>
    private static void Add(int a_id, int a_parent, string a_name, PoaAddressType a_type, string a_zip = null) =>
      PoaServiceClient.Records.Add(new PoaRecord { Id = a_id, ParentId = a_parent, Name = a_name, Type = ConvertMpaObject.GetGuidFromPoaAddresType(a_type), ZipCode = a_zip });

    [Fact]
    public void AZipCodeGivesEachAddressLevelWithItsChoices() {
      PoaServiceClient.Records.Clear();
      Add(364105, 0, "Polska", PoaAddressType.UnknowName);
      Add(7, 364105, "Mazowieckie", PoaAddressType.ProvinceName);
      Add(12, 7, "Warszawa", PoaAddressType.CountyName);
      Add(20, 12, "Warszawa", PoaAddressType.BuildingGroupName);
      Add(30, 20, "Warszawa", PoaAddressType.LocalityName);
      Add(41, 30, "Marszałkowska", PoaAddressType.StreetName, "00-001");
      Add(42, 30, "Długa", PoaAddressType.StreetName, "00-001");

      // The zip is given without its dash, yet it must match the streets stored as "00-001"; the
      // country record of type UnknowName yields no level.
      var levels = new MpaServiceProxy().GetElementsFromZipCode("00001");

      Assert.Equal(new[] { PoaAddressType.ProvinceName, PoaAddressType.CountyName, PoaAddressType.BuildingGroupName, PoaAddressType.LocalityName, PoaAddressType.StreetName },
        levels.Select(l => l.TypeElement).ToArray());
      var streets = levels.Last();
      Assert.True(streets.IsCollection);
      // Długa comes first although it was added second, so the choices are ordered by name.
      Assert.Equal(new[] { "Długa", "Marszałkowska" }, streets.Elements.Select(e => e.Name));
      // The path lists the street's ancestors from the province down, led by 0 rather than the
      // country's id 364105.
      Assert.Equal("0;7;12;20;30", streets.Elements[0].Path);
    }

    [Fact]
    public void AHintsPathKeepsAnAncestorIdThatContainsTheHintsOwnId() {
      PoaServiceClient.Records.Clear();
      Add(364105, 0, "Polska", PoaAddressType.UnknowName);
      Add(17, 364105, "Mazowieckie", PoaAddressType.ProvinceName);
      Add(7, 17, "Warszawa", PoaAddressType.CountyName);

      var counties = new MpaServiceProxy().GetElementByFilter(new MpaFiltr { TypeMpa = ConvertMpaObject.GetGuidFromPoaAddresType(PoaAddressType.CountyName), Name = "" },
        new MpaFiltr { TypeMpa = ConvertMpaObject.GetGuidFromPoaAddresType(PoaAddressType.ProvinceName), IdArray = new[] { 17 } });

      // The county's own id 7 is part of its province's id 17, and the path must still read "0;17"
      // with that ancestor whole.
      Assert.Equal("0;17", Assert.Single(counties.Elements).Path);
    }
  }
}
