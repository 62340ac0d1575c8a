/*
 * Validates a gateway field where blank input is allowed. Empty or whitespace-only text passes,
 * and other text must satisfy swtools.IsValidIPAddr; everything else fails with ErrorText.
 */
using System.Windows.Controls;


namespace MelsaLix
{
    public class GatewayValidationRule : System.Windows.Controls.ValidationRule
    {
        public string ErrorText { get; set; }

        public GatewayValidationRule()
        { }
        public GatewayValidationRule(string ErrorText)
        {
            this.ErrorText = ErrorText;
        }
        public static ValidationResult Check(object value, string ErrorText)
        {
            if (value is null)
                return new ValidationResult(false, ErrorText);

            string GatewayIPString = (string)value;
            // Blank is tested first, so an unset gateway never reaches the address check; null has
            // already failed above.
            if (GatewayIPString.Trim() == string.Empty)
                return ValidationResult.ValidResult;
            else if (SWTOOLS.swtools.IsValidIPAddr(GatewayIPString))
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
