using System.Windows.Controls;


namespace MelsaLix
{
    public class GeräteTypValidationRule : System.Windows.Controls.ValidationRule
    {
        public GeräteTypValidationRule()
        { }
        /// <summary>
        /// Convert.ToUInt16 throws on text that is not a number and on values above 65535, and null
        /// becomes 0.
        /// </summary>
        public static ValidationResult Check(object value)
        {
            // Auread String in Int und Prüfen auf Gültigkeit
            ushort geraeteTyp = System.Convert.ToUInt16(value);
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
