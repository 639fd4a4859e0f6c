// Stand-in for the CurrencyTextBox package: a TextBox whose Number follows its text, read in
// the current culture's currency format, and is shown in that format again when it loses focus.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace CurrencyTextBoxControl
{
    public class CurrencyTextBox : TextBox
    {
        private decimal _number;

        public decimal Number
        {
            get => _number;
            set => Text = value.ToString("C", CultureInfo.CurrentCulture);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            decimal number;
            if (decimal.TryParse(Text, NumberStyles.Currency, CultureInfo.CurrentCulture, out number))
            {
                _number = number;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            Number = _number;
            base.OnLostFocus(e);
        }
    }
}
