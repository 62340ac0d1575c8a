/*
 * Validates a required IP address by handing the text to swtools.IsValidIPAddr, from WPF binding
 * or the static Check; null fails at once.
 */
using System.Windows.Controls;


namespace MelsaLix
{
    public class IPAddrValidationRule : System.Windows.Controls.ValidationRule
    {
        public string ErrorText { get; set; }

        public IPAddrValidationRule()
        { }
        public IPAddrValidationRule(string ErrorText)
        {
            this.ErrorText = ErrorText;
        }
        /// <summary>
        /// With the default null ErrorText a failure carries no message. Unlike
        /// GatewayValidationRule, blank text gets no special pass here.
        /// </summary>
        public static ValidationResult Check(object value, string ErrorText = null)
        {
            if (value is null)
                return new ValidationResult(false, ErrorText);

            string IPAddrString = (string)value;
            if (SWTOOLS.swtools.IsValidIPAddr(IPAddrString))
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
