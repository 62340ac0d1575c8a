/*
 * Accepts an e-mail address when RegexUtilities.IsValidEmail approves the text, either through WPF
 * binding or the static Check; otherwise it fails with ErrorText.
 */
using System.Windows.Controls;


namespace MelsaLix
{
    public class EmailAddrValidationRule : System.Windows.Controls.ValidationRule
    {
        public string ErrorText { get; set; }

        public EmailAddrValidationRule()
        { }
        public EmailAddrValidationRule(string ErrorText)
        {
            this.ErrorText = ErrorText;
        }
        public static ValidationResult Check(object value, string ErrorText)
        {
            // Null fails before the cast. ErrorText stays null, so there is no message, unless the
            // constructor or property sets it.
            if (value is null)
                return new ValidationResult(false, ErrorText);

            string EmailAddr = (string)value;
            RegexUtilities util = new RegexUtilities();
            if (util.IsValidEmail(EmailAddr))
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
