/*
 * Pairs an error message with a tag for the element it belongs to.
 */
namespace RentaRel.archITekt.Sdo.Core.Transformations
{
    public class ErrorData
    {
        public object Tag { get; set; }
        public string Message { get; set; }
    }
}
