/*
 * Input restrictions a text box can use: none, decimals or digits.
 */
using System.Windows;

namespace SELRELIA.Treatments.Common;

public enum TextBoxInputMode
{
    None,
    DecimalInput,
    DigitInput
}
