/*
 * Text box for decimal input with configurable decimal and thousand separator characters, scale
 * and precision limits, sign control, trailing zero filling and a client script for wrong format.
 * DecimalValue exposes the value as a decimal.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IDecimalTextBox : ITextBox
    {
        char DecimalPointSeparator { get; set; }

        char ThousandSeparator { get; set; }

        int MaxScale { get; set; }

        int DecimalPrecision { get; set; }

        int MaxDecimalPrecision { get; set; }

        bool IsSignAllowed { get; set; }

        decimal DecimalValue { get; set; }

        string WrongFormatEventFunctionJS { get; set; }

        int EndingZerosFillingAmount { get; set; }

        bool IsValid();

    }
}
