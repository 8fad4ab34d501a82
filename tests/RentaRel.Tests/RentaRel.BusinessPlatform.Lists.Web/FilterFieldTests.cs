/*
 * Unit tests for the standard filter fields, each built straight from its flavour with no page
 * around it. Field<T> fills in a default column, constructs the field and initialises it with a
 * bare formula context. A test then either sets the field's text and reads Validate's messages
 * through Errors, or calls ModifyQuery and inspects the restricts it appended. Expected messages
 * come from the same resources the fields use, so they follow the thread's UI culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Web;
using RentaRel.Framework.Formula;
using Xunit;

namespace RentaRel.Tests.BusinessPlatformListsWeb
{
  public class FilterFieldTests
  {
    /// <summary>
    /// Minimal column: DataType holds the assembly-qualified name of the given type, and the data
    /// binding field is the column name itself.
    /// </summary>
    internal sealed class Column : IColumn
    {
      public Column(string a_name, Type a_type) { Name = a_name; DataType = a_type.AssemblyQualifiedName; }
      public string Name { get; }
      public string DataType { get; }
      public string DataBindingDataField => Name;
    }

    /// <summary>
    /// Formula context carrying only a fresh default configuration, which is all InitializeFilter
    /// is given here.
    /// </summary>
    private sealed class Context : IFormulaValueContext
    {
      public FormulaConfiguration Configuration { get; } = new FormulaConfiguration();
    }

    /// <summary>A date filter whose calendar is typed into, as the posted form fills it.</summary>
    public class TypedDateField : DateField
    {
      public TypedDateField(StandardFieldFlavour a_flavour) : base(a_flavour) { }
      /// <summary>
      /// Write-only: puts the text straight into the calendar control, where a posted form would
      /// put it, instead of going through SetValue.
      /// </summary>
      public string Typed { set => Calendar.Text = value; }
    }

    /// <summary>RentaRel.BusinessPlatform.Lists.Web's own text (its resources are internal).</summary>
    private static string Text(string a_key) =>
      new System.Resources.ResourceManager("RentaRel.BusinessPlatform.Lists.Web.Resources.Lang.ListsWeb", typeof(ListsWebComponent).Assembly).GetString(a_key);

    /// <summary>
    /// Mutates the flavour it is given: a flavour without a column gets a string column CODE. T is
    /// built through a public constructor taking the flavour, and Activator throws if T has none.
    /// The field is initialised before it is returned, ahead of any Validate or ModifyQuery call.
    /// </summary>
    internal static T Field<T>(StandardFieldFlavour a_flavour) where T : StandardField
    {
      a_flavour.Column = a_flavour.Column ?? new Column("CODE", typeof(string));
      var field = (T)Activator.CreateInstance(typeof(T), a_flavour);
      field.InitializeFilter(new Context());
      return field;
    }

    private static List<string> Errors(StandardField a_field)
    {
      var errors = new List<string>();
      // On the fresh list the left operand is always true, so the first argument is Validate's own
      // result. The second argument is evaluated after Validate has run. The assert therefore
      // checks that Validate returns true exactly when it reported no error.
      Assert.Equal(errors.Count == 0 & a_field.Validate(errors, new List<string>()), errors.Count == 0);
      return errors;
    }

    /// <summary>
    /// Each pair of numbers differs only in its last digit, so only one of each pair can satisfy
    /// its checksum. The short PESEL has ten digits, and its message is expected to be formatted
    /// with that count.
    /// </summary>
    [Fact]
    public void IdentityNumbersAreCheckedByTheirCheckDigits()
    {
      var pesel = Field<PeselField>(new PeselFieldSpecificFlavour());
      pesel.Text = "44051401359";
      Assert.Empty(Errors(pesel));
      pesel.Text = "44051401358";
      Assert.Equal(new[] { Text("NiepoprawnaSumaKontrolnaNumeruPESEL") }, Errors(pesel));
      pesel.Text = "4405140135";
      Assert.Equal(new[] { string.Format(Text("NumerPeselTooShort"), 10) }, Errors(pesel));

      var nip = Field<NipField>(new NipFieldSpecificFlavour());
      nip.Nip = "123-456-32-18";
      Assert.Empty(Errors(nip));
      nip.Nip = "123-456-32-19";
      Assert.Equal(new[] { Text("WprowadzonoNieprawidlowyNumerNIP") }, Errors(nip));

      var regon = Field<RegonField>(new RegonFieldSpecificFlavour { RegonType = RegonFieldType.TeryterialUnit });
      regon.Text = "123456785";
      Assert.Empty(Errors(regon));
      regon.Text = "123456786";
      Assert.Equal(new[] { Text("WprowadzonoNieprawidlowyNumerREGON") }, Errors(regon));
    }

    [Fact]
    public void ZipCodeIsSearchedWithAndWithoutItsDash()
    {
      var zip = Field<ZipCodeField>(new ZipCodeFieldSpecificFlavour());
      zip.Text = "12-345";
      var restricts = new List<Restrict>();

      // ModifyQuery appends its restricts to the given list; an empty column list is passed.
      zip.ModifyQuery(restricts, new List<IColumn>());

      // One restrict is expected, an OR of two: the text as typed, 12-345, and the same text
      // without its dash, 12345.
      var any = Assert.IsType<ComplexRestrict>(Assert.Single(restricts));
      Assert.Equal(ComplexRestrict.OP_REL.OR, any.Relation);
      Assert.Equal(new object[] { "12-345", "12345" }, any.Restricts.Select(r => r.Value));
    }

    [Fact]
    public void APeselBeginningIsSearchedAsAPrefixWithoutTheMasksPlaceholders()
    {
      var pesel = Field<PeselField>(new PeselFieldSpecificFlavour { CompareOperator = Restrict.OP.LIKE });
      // Six digits followed by five mask placeholders: the placeholders are dropped and a single %
      // is appended, giving 850101% under LIKE.
      pesel.Text = "850101_____";
      var restricts = new List<Restrict>();

      pesel.ModifyQuery(restricts, new List<IColumn>());

      var restrict = Assert.Single(restricts);
      Assert.Equal("850101%", restrict.Value);
      Assert.Equal(Restrict.OP.LIKE, restrict.Operator);
    }

    [Fact]
    public void DateIsADayRangeAndMustBeAValidDateAfter1753()
    {
      var date = Field<TypedDateField>(new DateFieldSpecificFlavour { CompareMode = Restrict.OP.AreEqual, Title = new ConstantValue<string>("Od") });
      // Equal mode on 2012-05-23 10:15 drops the time and becomes a whole-day range. It adds a
      // restrict below 2012-05-24 and then one at or above 2012-05-23, in that order.
      date.SetValue(new Filter { Value = "2012-05-23 10:15" });
      var restricts = new List<Restrict>();

      date.ModifyQuery(restricts, new List<IColumn>());

      Assert.Equal(new object[] { new DateTime(2012, 5, 24), new DateTime(2012, 5, 23) }, restricts.Select(r => r.Value).ToArray());
      Assert.Equal(new[] { Restrict.OP.AreLowerThan, Restrict.OP.AreGreaterThanOrEqual }, restricts.Select(r => r.Operator).ToArray());
      // Month 13 and day 45 cannot form a date; the message names the field by its Title, Od.
      date.Typed = "2012-13-45";
      Assert.Equal(new[] { string.Format(Localization.AnErrorOccurredInField0InvalidDate, "Od") }, Errors(date));
      // A readable date before 1753 gets its own message, again naming the field by its Title.
      date.Typed = "1700-01-01";
      Assert.Equal(new[] { string.Format(Localization.AnErrorOccurredInField0DateMustBeEarlierThan01011753, "Od") }, Errors(date));
    }

    [Fact]
    public void AnEmptiedDateNoLongerFilters()
    {
      var date = Field<TypedDateField>(new DateFieldSpecificFlavour { CompareMode = Restrict.OP.AreGreaterThanOrEqual });
      date.Typed = "2012-05-23";
      var restricts = new List<Restrict>();
      date.ModifyQuery(restricts, new List<IColumn>());
      Assert.Single(restricts);

      // Clearing the calendar text must remove the condition. The list is cleared first because
      // ModifyQuery appends rather than replaces.
      date.Typed = "";
      restricts.Clear();
      date.ModifyQuery(restricts, new List<IColumn>());

      Assert.Empty(restricts);
    }
  }
}
