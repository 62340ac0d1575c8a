/*
 * Requires non-blank text: null, empty and whitespace-only input fail with ErrorText, and anything
 * else passes.
 */
using System.Windows.Controls;


namespace MelsaLix
{
    public class TextValidationRule : System.Windows.Controls.ValidationRule
    {
        public string ErrorText { get; set; }

        public TextValidationRule()
        { }
        public TextValidationRule(string ErrorText)
        {
            this.ErrorText = ErrorText;
        }
        /// <summary>
        /// Null is tested before the cast to string. Spaces are trimmed only for this test; the
        /// bound value keeps them.
        /// </summary>
        public static ValidationResult Check(object value, string ErrorText)
        {
            // Auread String prüfen auf <> null, Leersteichen werden ignoriert
            if (value is not null && ((string)value).Trim() != string.Empty)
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
