/*
 * Validates a network name. It must be non-blank, begin with a letter, and continue with letters,
 * digits, hyphens or dots; otherwise it fails with ErrorText.
 */
using System.Windows.Controls;
using System.Text.RegularExpressions;


namespace MelsaLix
{
    public class NameInNetworkValidationRule : System.Windows.Controls.ValidationRule
    {
        public string ErrorText { get; set; }

        public NameInNetworkValidationRule()
        { }
        public NameInNetworkValidationRule(string ErrorText)
        {
            this.ErrorText = ErrorText;
        }
        public static ValidationResult Check(object value, string ErrorText)
        {
            if (value is null)
                return new ValidationResult(false, ErrorText);

            string ServerName = (string)value;
            // The pattern needs at least two characters, and \z forbids a trailing newline. So
            // "A1" and "srv-01.lan" pass, while "A" and "1srv" fail.
            if (ServerName.Trim() == string.Empty)
                return new ValidationResult(false, ErrorText);
            else if (Regex.IsMatch(ServerName, @"^[A-Za-z]+[A-Za-z0-9\-\.]+\z"))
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
