/*
 * A TextBox behavior that reformats the text on every change. It keeps only the digits and lays
 * them into the Mask pattern, where '0' marks a digit slot and any other character is copied as a
 * literal. It then puts the caret back after as many digits as preceded it before. OnAttached and
 * OnDetaching add and remove the TextChanged handler. Setting Text inside the handler raises
 * TextChanged again, but that pass finds the text already formatted and changes nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SELRELIA.DocumentManagementUI.Views;

public class MaskedTextBoxDATE : Behavior<TextBox>
{
    public static readonly DependencyProperty MaskProperty =
        DependencyProperty.Register("Mask", typeof(string), typeof(MaskedTextBoxDATE), new PropertyMetadata(null));

    public string Mask
    {
        get => (string)GetValue(MaskProperty);
        set => SetValue(MaskProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.TextChanged += OnTextChanged;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.TextChanged -= OnTextChanged;
    }

    void IsValidDate(string dateText, object sender)
    {
    }

    private void OnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            var input = new string(textBox.Text.Where(char.IsDigit).ToArray());
            var formatted = ApplyMask(input);

            // Mask slots left unfilled stay as '\0' in the char array and are stripped here.
            formatted = formatted.Replace("\0", String.Empty);
            
            if (textBox.Text != formatted)
            {
                int digitsBeforeCaret = textBox.Text.Take(textBox.CaretIndex).Count(char.IsDigit);
                textBox.Text = formatted;
                textBox.CaretIndex = CaretAfterDigits(formatted, digitsBeforeCaret);
            }
        }
    }

    /// <summary>
    /// Returns the index just after the nth digit. For example, in "12.3" with digits 3, the '3' is
    /// at index 3, so it returns 4. If there are fewer digits than asked for, it returns the text
    /// length.
    /// </summary>
    private static int CaretAfterDigits(string text, int digits)
    {
        if (digits == 0)
            return 0;

        int count = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (char.IsDigit(text[i]) && ++count == digits)
                return i + 1;
        }

        return text.Length;
    }

    /// <summary>
    /// The loop stops as soon as the input runs out. With Mask "00.00.0000", input "123" gives
    /// "12.3", and input "12" gives "12" with no trailing dot, so a separator appears only once a
    /// following digit is typed. Digits beyond the mask length are dropped. An empty Mask returns
    /// the digits unchanged.
    /// </summary>
    public string ApplyMask(string text)
    {
        if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(text))
            return text;

        int inputIndex = 0;
        int maskIndex = 0;
        char[] chars = new char[Mask.Length];

        while (inputIndex < text.Length && maskIndex < Mask.Length)
        {
            if (Mask[maskIndex] == '0') // Treat '0' as a placeholder for a digit
            {
                chars[maskIndex] = text[inputIndex];
                inputIndex++;
            }
            else
            {
                chars[maskIndex] = Mask[maskIndex]; // Copy the static character from the mask
            }

            maskIndex++;
        }

        return new string(chars);
    }
}
