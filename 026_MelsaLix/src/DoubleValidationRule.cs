/*
 * Checks that a value is a number in the inclusive Min–Max range, for WPF binding or direct calls.
 * Validate passes the binding's culture to the private Check, while the public Check passes none,
 * so text is parsed with the current culture. Any failure formats the error text with Min as {0}
 * and Max as {1}.
 */
using System.Windows.Controls;


namespace MelsaLix
{
    public class DoubleValidationRule : System.Windows.Controls.ValidationRule
    {
        /// <summary>
        /// Format string for the error; null is replaced by a resource text inside Check.
        /// </summary>
        public string ErrorTextMinMax = null;

        public double Min { get; set; }
        public double Max { get; set; }

        public DoubleValidationRule()
        { }
        public DoubleValidationRule(double Min, double Max, string ErrorTextMinMax)
        {
            this.Min = Min;
            this.Max = Max;
            this.ErrorTextMinMax = ErrorTextMinMax;
        }
        public static ValidationResult Check(object value, double Min, double Max, string ErrorTextMinMax)
        {
            return Check(value, Min, Max, ErrorTextMinMax, null);
        }
        private static ValidationResult Check(object value, double Min, double Max, string ErrorTextMinMax, System.Globalization.CultureInfo cultureInfo)
        {
            if (ErrorTextMinMax is null)
                ErrorTextMinMax = ValidationRulesRes.ErrTxtUngültigerWert;

            double d;
            // A double is used as it is. A string is parsed with sign, exponent, decimal point and
            // group separators allowed. Any other type, null included, fails. Example in en-US
            // with Min 0, Max 10: "1,000" parses to 1000 and is out of range.
            if (value is double)
                d = (double)value; // Bei Double immer OK, dieser wurde bereits geprüft
            else if (value is string)
            {
                // TryParse uses the cultureInfo passed to Validate, or the current culture if none is given.
                if (!double.TryParse(value as string, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, cultureInfo, out d))
                    return new ValidationResult(false, string.Format(ErrorTextMinMax, Min, Max));
            }
            else
                return new ValidationResult(false, string.Format(ErrorTextMinMax, Min, Max));

            // Prüfen auf Min/Max Bereich
            if ((d >= Min) && (d <= Max))
                return ValidationResult.ValidResult;
            else
                return new ValidationResult(false, string.Format(ErrorTextMinMax, Min, Max));
        }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            return Check(value, Min, Max, ErrorTextMinMax, cultureInfo);
        }
    }
}
