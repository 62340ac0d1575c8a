/*
 * Checks that a serial number is an unsigned whole number in the inclusive Min–Max range. Every
 * failure returns the resource text ErrTxtUngültigeSerNr formatted with Min and Max.
 */
using System.Windows.Controls;


namespace MelsaLix
{
    public class SerNrValidationRule : System.Windows.Controls.ValidationRule
    {
        public int Min { get; set; }
        public int Max { get; set; }

        public SerNrValidationRule()
        { }
        public SerNrValidationRule(int Min, int Max)
        {
            this.Min = Min;
            this.Max = Max;
        }
        /// <summary>
        /// The value is cast to string, so null fails in uint.TryParse, and so does a minus sign.
        /// Example with Min 1000, Max 9999: "0500" parses to 500 and is rejected.
        /// </summary>
        public static ValidationResult Check(object value, int Min, int Max)
        {
            // Auread String in Int und Prüfen auf Gültigkeit
            if (uint.TryParse((string)value, out uint intValue))
            {
                // uint and int are compared as long, so a negative Min still compares correctly.
                if ((intValue >= Min) && (intValue <= Max))
                    return ValidationResult.ValidResult;
                else
                    return new ValidationResult(false, string.Format(ValidationRulesRes.ErrTxtUngültigeSerNr, Min, Max));
            }
            else
                return new ValidationResult(false, string.Format(ValidationRulesRes.ErrTxtUngültigeSerNr, Min, Max));
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            return Check(value, Min, Max);
        }
    }
}
