/*
 * Formats numbers with the invariant culture, so 1234.5 becomes 1,234.500 with three decimals and
 * 42 becomes 00042, whatever the system locale.
 */
using System.Globalization;

namespace MicroStudioF
{
    static class StringExtensions
    {
        public static string numberToThreeDecimals(this double _value) {
            return _value.ToString("#,##0.000", CultureInfo.InvariantCulture);
        }

        public static string numberToFourDecimals(this double _value) {
            return _value.ToString("#,##0.0000", CultureInfo.InvariantCulture);
        }

        public static string numberToString_fixedZeros(this int _value) {
            return _value.ToString("00000", CultureInfo.InvariantCulture);
        }
    }
}
