/*
 * WPF validation rule accepting a dotted IPv4 address with an optional :port. Parse errors and
 * out-of-range numbers become a failed result that carries the exception message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace BririRel.Validation
{
    /// <summary>
    /// IPv4 and Port
    /// </summary>
    class AddressValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                if (value is string s)
                {
                    var pieces = s.Split(':', 2);
                    var octets = pieces[0].Split('.');
                    if (octets.Length != 4)
                        throw new FormatException("An invalid IP address was specified.");
                    for (int i = 0; i < 4; ++i)
                    {
                        // int.Parse allows a sign and surrounding spaces, so "+5" passes. Values
                        // beyond int range raise OverflowException, which is caught below.
                        int o = int.Parse(octets[i]);
                        if (o < 0 || o > 255)
                            throw new FormatException("An invalid IP address was specified.");
                    }
                    if (pieces.Length == 2)
                    {
                        int p = int.Parse(pieces[1]);
                        if (p < 0 || p > 65535)
                            throw new FormatException("An invalid port was specified.");
                    }
                    return new ValidationResult(true, "");
                }
                // Becomes a failed result with this message through the catch below.
                throw new FormatException("Internal error, address validation expected a string value, got " + value.GetType().Name);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return new ValidationResult(false, e.Message);
            }
        }
    }
}
