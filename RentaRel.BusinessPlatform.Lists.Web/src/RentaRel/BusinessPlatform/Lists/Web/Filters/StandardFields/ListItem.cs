/*
 * Pairs display text with a value of any type; ToString returns only the text, so printing an item
 * shows Text, not Value.
 */
using System.Runtime.CompilerServices;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    internal class ListItem
    {
        public string Text { get; }
        public object Value { get; }

        public ListItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
