/*
 * Validation rule that tests a value's text against a case-insensitive pattern. Null counts as
 * valid, and a mismatch reports ErrorMessage.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace BririRel.Validation
{
    class RegexValidation : ValidationRule
    {
        private Regex regex;

        public string Pattern
        {
            get => regex.ToString();
            set => regex = new Regex(value, RegexOptions.IgnoreCase);
        }
        public string ErrorMessage { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // IsMatch succeeds if the pattern matches anywhere in the text, so the pattern needs ^
            // and $ to require a whole-value match.
            bool success = value == null || regex.IsMatch(value.ToString());
            return new ValidationResult(success, success ? null : ErrorMessage);
        }
    }
}
