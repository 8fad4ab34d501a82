/*
 * A serializable list item that can hold nested child items under the JSON key items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
  public class KendoDropDownListItem
  {

    [JsonProperty("id")]
    public string Value { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("expanded")]
    public bool Expanded { get; set; }

    /// <summary>
    /// Items are enabled unless this is set to false.
    /// </summary>
    [JsonProperty("enabled")]
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// Stays null until AddOption first creates it.
    /// </summary>
    [JsonProperty("items")]
    public List<KendoDropDownListItem> Items { get; set; }

    /// <summary>
    /// Appends a new child with the given text and value, then returns it so that further options
    /// can be nested under that child.
    /// </summary>
    public KendoDropDownListItem AddOption(string text, string value)
    {
      var result = new KendoDropDownListItem
      {
        Value = value,
        Text = text
      };
      if (Items == null)
      {
        Items = new List<KendoDropDownListItem>();
      }
      Items.Add(result);
      return result;
    }

  }
}
