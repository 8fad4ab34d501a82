using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Common.Configuration.CssStyle
{
  /// <summary>
  /// A CSS class name a control's markup uses and the classes it stands for.
  /// </summary>
  public sealed class CssStyle : ConfigurationElement
  {
    [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
    public string Name => (string)this["name"];

    [ConfigurationProperty("value", IsRequired = true)]
    public string Value => (string)this["value"];
  }

  /// <summary>
  /// The styles of one control type: <c>&lt;control type="..."&gt;&lt;style name="" value="" /&gt;&lt;/control&gt;</c>.
  /// </summary>
  [ConfigurationCollection(typeof(CssStyle), AddItemName = "style")]
  public sealed class ControlCssStyles : ConfigurationElementCollection
  {
    [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
    public string Type => (string)this["type"];

    public IEnumerable<CssStyle> UngroupedStyles => this.Cast<CssStyle>();

    protected override ConfigurationElement CreateNewElement() => new CssStyle();

    protected override object GetElementKey(ConfigurationElement a_element) => ((CssStyle)a_element).Name;

    protected override string ElementName => "style";

    public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;
  }

  /// <summary>
  /// The styles of every configured control type, found by the control's type.
  /// </summary>
  [ConfigurationCollection(typeof(ControlCssStyles), AddItemName = "control")]
  public sealed class ControlCssStylesCollection : ConfigurationElementCollection
  {
    /// <summary>
    /// The styles configured for the type (by its full name or its name), or null.
    /// </summary>
    public ControlCssStyles this[Type a_type] => this.Cast<ControlCssStyles>().FirstOrDefault(x => x.Type == a_type.FullName || x.Type == a_type.Name);

    protected override ConfigurationElement CreateNewElement() => new ControlCssStyles();

    protected override object GetElementKey(ConfigurationElement a_element) => ((ControlCssStyles)a_element).Type;

    protected override string ElementName => "control";

    public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;
  }

  public sealed class CssStyleConfigurationSection : ConfigurationSection
  {
    [ConfigurationProperty("", IsDefaultCollection = true)]
    public ControlCssStylesCollection Controls => (ControlCssStylesCollection)base[""];
  }
}

namespace RentaRel.BusinessPlatform.Common.Configuration
{
  using RentaRel.BusinessPlatform.Common.Configuration.CssStyle;

  /// <summary>
  /// The CSS classes configured for the controls of a site.
  /// </summary>
  public interface ICssStyleConfiguration : IApplicationConfiguration
  {
    ControlCssStylesCollection Styles { get; }
  }

  /// <summary>
  /// Reads the CSS styles from the section the site names.
  /// </summary>
  public abstract class CssStyleConfigurationProvider : ICssStyleConfiguration
  {
    protected abstract CssStyleConfigurationSection Section { get; }

    public ControlCssStylesCollection Styles => Section.Controls;
  }
}
