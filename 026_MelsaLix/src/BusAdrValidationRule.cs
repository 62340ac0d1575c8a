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
        /// Any ushort from 0 up to MaxBusAdr passes, so address 0 is valid. Text that is not a number
        /// or is out of range is invalid, and null becomes 0.
        /// </summary>
        public static ValidationResult Check(object value, ushort MaxBusAdr)
        {
            // Auread String in Int und Prüfen auf Gültigkeit
            ushort BusAdr;
            try
            {
                BusAdr = System.Convert.ToUInt16(value);
            }
            catch (System.Exception ex) when (ex is System.FormatException || ex is System.OverflowException)
            {
                return new ValidationResult(false, ValidationRulesRes.ErrTxtKeineBusAdr);
            }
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
