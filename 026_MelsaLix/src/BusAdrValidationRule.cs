using System.Windows.Controls;


namespace MelsaLix
{
    public class BusAdrValidationRule : System.Windows.Controls.ValidationRule
    {
        private ushort MaxBusAdr { get; set; } = 0;

        public BusAdrValidationRule()
        {
            // With no argument the highest accepted bus address is 124.
            MaxBusAdr = 124;
        }
        public BusAdrValidationRule(ushort MaxBusAdr)
        {
            this.MaxBusAdr = MaxBusAdr;
        }
        /// <summary>
        /// Any ushort from 0 up to MaxBusAdr passes, so address 0 is valid. Convert.ToUInt16 throws
        /// on text that is not a number, and null becomes 0.
        /// </summary>
        public static ValidationResult Check(object value, ushort MaxBusAdr)
        {
            // Auread String in Int und Prüfen auf Gültigkeit
            ushort BusAdr = System.Convert.ToUInt16(value);
            if (BusAdr <= MaxBusAdr)
                return ValidationResult.ValidResult;
            else
                return new ValidationResult(false, ValidationRulesRes.ErrTxtKeineBusAdr);
        }
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            return Check(value, MaxBusAdr);
        }
    }
}
