/*
 * Exposes four static read-only one-letter string codes, one per named button kind, for callers to
 * share.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public static class DatePickerButtons
    {
        public static readonly string Calendar = "K";
        public static readonly string Clear = "W";
        public static readonly string Today = "A";
        public static readonly string Unavalible = "N";
    }
}
