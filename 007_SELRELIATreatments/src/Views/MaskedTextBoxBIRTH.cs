/*
 * A WPF behavior that reformats a TextBox's text against Mask as the user types. On each
 * TextChanged it keeps only the digits, lays them into the mask with ApplyMask and writes the
 * result back only if it differs. That check stops the reassignment from re-entering the handler
 * forever. The caret is then placed after the same number of digits it had before.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SELRELIA.Treatments.Views
{
    public class MaskedTextBoxBIRTH : Behavior<TextBox>
    {
        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register(nameof(Mask),
                                        typeof(string),
                                        typeof(MaskedTextBoxBIRTH),
                                        new PropertyMetadata(null));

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

        private void IsValidDate(string dateText,Object sender)
        {
        }
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                var string_sender = new string(textBox.Text.Where(char.IsDigit).ToArray());

                // ApplyMask fills a fixed-length array, so slots after the last digit stay '\0'
                // and are stripped here.
                var formattedText = ApplyMask(string_sender).Replace("\0", String.Empty);

                if (textBox.Text != formattedText)
                {                   
                    var digitsBeforeCaret = textBox.Text.Take(textBox.CaretIndex).Count(char.IsDigit);
                    textBox.Text = formattedText;
                    var caret = 0;
                    // Walks past as many digits as preceded the caret, skipping inserted
                    // separators. For example, "123" with mask "00/00" becomes "12/3" and the
                    // caret lands at 4.
                    for (var seen = 0; caret < formattedText.Length && seen < digitsBeforeCaret; caret++)
                        if (char.IsDigit(formattedText[caret])) seen++;
                    textBox.CaretIndex = caret;
                }
            }
        }

        public string ApplyMask(string text)
        {
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(text))
            {
                return text;
            }

            var textIndex = 0;
            var maskIndex = 0;
            var result = new char[Mask.Length];

            // A '0' in the mask takes the next digit and any other character is copied literally.
            // The loop stops when digits run out, so trailing literals are not added: "12" gives
            // "12". Digits beyond the mask's length are dropped.
            while (textIndex < text.Length && maskIndex < Mask.Length)
            {
                var maskChar = Mask[maskIndex];
                if (maskChar == '0')
                {
                    result[maskIndex] = text[textIndex];
                    textIndex++;
                }
                else
                {
                    result[maskIndex] = maskChar;
                }

                maskIndex++;
            }           
            return new string(result);
        }

    }
}
