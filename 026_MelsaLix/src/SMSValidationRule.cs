/*
 * Validates a list of numbers made of digits and commas, from WPF binding or the static Check;
 * null fails with ErrorText.
 */
using System.Windows.Controls;
using System.Text.RegularExpressions;


namespace MelsaLix
{
    public class SMSValidationRule : System.Windows.Controls.ValidationRule
    {
        public string ErrorText { get; set; }

        public SMSValidationRule()
        { }
        public SMSValidationRule(string ErrorText)
        {
            this.ErrorText = ErrorText;
        }
        public static ValidationResult Check(object value, string ErrorText)
        {
            if (value is null)
                return new ValidationResult(false, ErrorText);

            string SMS = (string)value;
            // The pattern needs at least two characters and a final digit. "12,34" and "123" pass,
            // while "5", "123," and empty text fail.
            if (Regex.IsMatch(SMS, @"^[0-9,]+\d+$")) // Bei Leerstring kein Result
                return ValidationResult.ValidResult;
            else
                return new ValidationResult(false, ErrorText);
        }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            return Check(value, ErrorText);
        }
    }
}
