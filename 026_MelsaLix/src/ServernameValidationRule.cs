/*
 * Validates a server name with an optional port, from WPF binding or the static Check; null fails
 * with ErrorText.
 */
using System.Windows.Controls;
using System.Text.RegularExpressions;


namespace MelsaLix
{
    public class ServernameValidationRule : System.Windows.Controls.ValidationRule
    {
        public string ErrorText { get; set; }

        public ServernameValidationRule()
        { }
        public ServernameValidationRule(string ErrorText)
        {
            this.ErrorText = ErrorText;
        }
        public static ValidationResult Check(object value, string ErrorText = null)
        {
            // Servername mit optionalem Port
            if (value is null)
                return new ValidationResult(false, ErrorText);

            string Servername = (string)value;
            // A letter first, then optional letters, digits, hyphens or dots, then a dot with 2 to
            // 12 word characters, and optionally a colon with 2 to 5 digits.
            // "mail.example.com:587" passes and "localhost" fails; only the port's digit count is
            // checked.
            if (Regex.IsMatch(Servername, @"^[a-zA-Z]+([a-zA-Z0-9\-\.]+)?\.[\w]{2,12}(:([0-9]{2,5}))?$")) // Bei Leerstring kein Result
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
