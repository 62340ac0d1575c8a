using System.Windows.Controls;


namespace MelsaLix
{
    public class GeräteTypValidationRule : System.Windows.Controls.ValidationRule
    {
        public GeräteTypValidationRule()
        { }
        /// <summary>
        /// Text that is not a number or is above 65535 is invalid, and null becomes 0.
        /// </summary>
        public static ValidationResult Check(object value)
        {
            // Auread String in Int und Prüfen auf Gültigkeit
            ushort geraeteTyp;
            try
            {
                geraeteTyp = System.Convert.ToUInt16(value);
            }
            catch (System.Exception ex) when (ex is System.FormatException || ex is System.OverflowException)
            {
                return new ValidationResult(false, ValidationRulesRes.ErrTxtKeinGeräteTypAusgewählt);
            }
            // Zero means no device type is selected yet, so only positive types pass.
            if (geraeteTyp > 0)
                return ValidationResult.ValidResult;
            else
                return new ValidationResult(false, ValidationRulesRes.ErrTxtKeinGeräteTypAusgewählt);
        }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            return Check(value);
        }
    }
}
