using System.Text;
using System.Text.RegularExpressions;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Tells whether two phone numbers are the same number written in different ways, as phones
    /// match a caller to a contact.
    /// </summary>
    public static class PhoneNumberUtils
    {
        /// <summary>
        /// Fewer digits than this match only when they are the whole of both numbers.
        /// </summary>
        private const int MinMatch = 7;

        private static readonly Regex IntlPrefix = new Regex(@"^(\+|00|011)$");
        private static readonly Regex IntlPrefixAndCountryCode = new Regex(@"^(\+|00|011)[0-9]{1,3}$");

        public static bool compare(string a, string b)
        {
            return compare(a, b, false);
        }

        /// <summary>
        /// Only the dialable characters (digits, '*', '#', '+', 'N' for any digit) before a pause
        /// (',') or wait (';') count; "+1 (650) 253-0000" is "+16502530000". Strict: the two must
        /// be equal. Loose: they must agree from the end on at least MinMatch characters (or be
        /// equal when shorter), and what is left before that must be nothing on one side, an
        /// international prefix (+, 00, 011) on both, or a trunk '0' on one side and an
        /// international prefix with a country code on the other: "020 7946 0958" is
        /// "+44 20 7946 0958".
        /// </summary>
        public static bool compare(string a, string b, bool strict)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            if (a.Length == 0 || b.Length == 0)
            {
                return false;
            }
            string da = Dialable(a), db = Dialable(b);
            if (strict)
            {
                return da == db;
            }
            int ia = da.Length - 1, ib = db.Length - 1, matched = 0;
            while (ia >= 0 && ib >= 0 && (da[ia] == db[ib] || da[ia] == 'N' || db[ib] == 'N'))
            {
                ia--;
                ib--;
                matched++;
            }
            if (matched < MinMatch)
            {
                return matched == da.Length && matched == db.Length;
            }
            if (ia < 0 || ib < 0)
            {
                return true;
            }
            string pa = da.Substring(0, ia + 1), pb = db.Substring(0, ib + 1);
            return (IntlPrefix.IsMatch(pa) && IntlPrefix.IsMatch(pb))
                || (pa == "0" && IntlPrefixAndCountryCode.IsMatch(pb))
                || (pb == "0" && IntlPrefixAndCountryCode.IsMatch(pa));
        }

        private static string Dialable(string number)
        {
            StringBuilder sb = new StringBuilder(number.Length);
            foreach (char c in number)
            {
                if (c == ',' || c == ';')
                {
                    break;
                }
                if ((c >= '0' && c <= '9') || c == '*' || c == '#' || c == '+' || c == 'N')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
