/*
 * Checks that a value is a whole number in the inclusive Min–Max range, from WPF binding or the
 * static Check. Values are widened to long before the comparison. Failures use ErrorTextMinMax, or
 * a resource text if that is null, with Min as {0} and Max as {1}.
 */
using System.Windows.Controls;


namespace MelsaLix
{
    public class IntegerValidationRule : System.Windows.Controls.ValidationRule
    {
        public string ErrorTextMinMax = null;

        public int Min { get; set; }
        public int Max { get; set; }

        public IntegerValidationRule()
        { }
        public IntegerValidationRule(int Min, int Max, string ErrorTextMinMax)
        {
            this.Min = Min;
            this.Max = Max;
            this.ErrorTextMinMax = ErrorTextMinMax;
        }
        public static ValidationResult Check(object value, int Min, int Max, string ErrorTextMinMax)
        {
            if (ErrorTextMinMax is null)
                ErrorTextMinMax = ValidationRulesRes.ErrTxtUngültigerWert;

            // long lets text beyond the int range still parse and then fail the range test with
            // the Min/Max message.
            long i64;
            if (value is int)
                i64 = (int)value; // Bei Integer immer OK, dieser wurde bereits geprüft
            else if (value is long)
                i64 = (long)value; // Bei Long immer OK, dieser wurde bereits geprüft
            else if (value is string)
            {
                // long.TryParse uses the current culture, not the one given to Validate, and
                // allows a sign and surrounding spaces. Example with Min 1, Max 100: " 42 "
                // passes, "4.2" fails.
                if (!long.TryParse(value as string, out i64))
                    return new ValidationResult(false, string.Format(ErrorTextMinMax, Min, Max));
            }
            else
                return new ValidationResult(false, string.Format(ErrorTextMinMax, Min, Max));
            
            // Prüfen auf Min/Max Bereich
            if ((i64 >= Min) && (i64 <= Max))
                return ValidationResult.ValidResult;
            else
                return new ValidationResult(false, string.Format(ErrorTextMinMax, Min, Max));
        }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            return Check(value, Min, Max, ErrorTextMinMax);
        }
    }
}
