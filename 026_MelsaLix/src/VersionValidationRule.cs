/*
 * Accepts a version string only if swtools.GetIntVersion maps it into the inclusive range Min to
 * Max; otherwise the message names both bounds via swtools.GetStrVersion.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using SWTOOLS;

namespace MelsaLix
{
    public class VersionValidationRule : ValidationRule
    {
        public int Min { get; set; }
        public int Max { get; set; }

        /// <summary>
        /// Min and Max stay 0 until set, so only a value mapping to 0 passes.
        /// </summary>
        public VersionValidationRule() { }

        public VersionValidationRule(int Min, int Max)
        {
            this.Min = Min;
            this.Max = Max;
        }

        public static ValidationResult Check(object value,int Min, int Max)
        {
            // A non-string value throws InvalidCastException here.
            int Version = swtools.GetIntVersion((string)value);

            // falls keine gültige Version vorliegt
            if (Version < Min || Version > Max)
                return new ValidationResult(false,
                  string.Format(ValidationRulesRes.ErrTxtUngültigesVersion, swtools.GetStrVersion(Min),swtools.GetStrVersion(Max)));
 
            return ValidationResult.ValidResult;
        }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return Check(value, Min, Max);
        }
    }
}
