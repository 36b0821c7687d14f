/*
 * String helpers for phone, email, IP and MAC input. The formatters reshape raw text, and the
 * validators return a bool or, for ValidateMACAddress, an error message or null. Given ten digits,
 * FormatPhone yields exactly the layout IsValidFormattedPhoneNumber accepts.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;

namespace eBill.ViewModels.Utilities
{
    public static class FormattingAndValidation
    {
        public const string IPAddressError = "Must have an IP Address of the format 123.4.56.789";
        public const string IPRegex = @"^(?:[0-9]{1,3}\.){3}[0-9]{1,3}$";
        public const string MACAddressError = "Must have a 12 character hexadecimal MAC Address.";
        /// <summary>
        /// Six hex pairs, each of the first five followed by a colon or hyphen; colons and hyphens
        /// may be mixed.
        /// </summary>
        public const string MACRegex = @"^([0-9A-Fa-f]{2}[:-]){5}([0-9A-Fa-f]{2})$";

        /// <summary>
        /// Keeps only digits, then groups them: "5551234567" gives "(555) 123-4567" and "12345"
        /// gives "(123) 45". Digits past ten stay in the last group, so "12345678901" gives "(123)
        /// 456-78901". Three or fewer digits come back bare.
        /// </summary>
        public static string FormatPhone(this string phoneNumber)
        {

            if (string.IsNullOrEmpty(phoneNumber))
            {
                return string.Empty;
            }
            var res = string.Empty;

            var newNumber = new string(phoneNumber.Where(char.IsDigit).ToArray());
            if (newNumber.Length <= 3)
            {
                return newNumber;
            }

            if (newNumber.Length > 3)
            {
                res += "(" + newNumber.Substring(0, 3) + ") ";
                newNumber = newNumber.Substring(3);

            }
            if (newNumber.Length > 3)
            {
                res += newNumber.Substring(0, 3) + "-";
                newNumber = newNumber.Substring(3);
            }

            return res + newNumber;
        }

        /// <summary>
        /// The local part may not start or end with a dot or hold two dots in a row, and the domain
        /// must end in a label of 1 to 25 letters.
        /// </summary>
        public static bool IsValidEmailAddress(this string address)
        {
            if (string.IsNullOrWhiteSpace(address)) return false;

            var emailRegex = @"^([{}\|/~`'!#\$%\^&\*\-\+=_\?0-9a-zA-Z](\.?[{}\|/~`'!#\$%\^&\*\-\+=_\?0-9a-zA-Z])*@([0-9a-zA-Z]([-0-9a-zA-Z]*[0-9a-zA-Z])?\.)+[a-zA-Z]{1,25})$";

            return (Regex.IsMatch(address.Trim(), emailRegex, RegexOptions.IgnoreCase));
        }

        public static bool IsValidFormattedPhoneNumber(string phone)
        {
            phone = phone?.Trim();
            // Accepts only the exact 14-character "(555) 123-4567" layout: ten digits, with
            // punctuation at indexes 0, 4, 5 and 9.
            if (string.IsNullOrEmpty(phone) || phone.Length != 14) return false;

            if (phone.Where(char.IsDigit).Count() != 10) return false;

            return (phone[0] == '(' && phone[4] == ')' && phone[5] == ' ' && phone[9] == '-');
        }

        /// <summary>
        /// An empty string returns true, because All holds on an empty sequence.
        /// </summary>
        public static bool IsNumeric(this string potential) => potential.All(c => "0123456789".Contains(c));

        public static bool IsIpAddress(this string potential) => !string.IsNullOrWhiteSpace(potential) && Regex.IsMatch(potential, IPRegex);

        /// <summary>
        /// Converts an imperfect MAC address into a proper one (2 characters separated by colons). For example,
        /// given D0-C1-AAAAAD, the function will return D0:C1:AA:AA:AA:AD.
        /// </summary>
        /// <param name="current">The original (object) MAC Address.</param>
        /// <returns>A VALID MAC Address.</returns>
        public static string FormatMACAddress(this string current)
        {
            if (string.IsNullOrEmpty(current)) return null;
            var output = string.Empty;
            var stitchTogether = string.Empty;
            int count = 0;
            // A pair is written out with a trailing colon only when the next character arrives, so
            // the last pair gets no colon. Non-hex characters are dropped, but they still trigger
            // that write. For example, "a1-b2c3" gives "a1:b2:c3" and keeps the original case. The
            // result is not checked against MACRegex here.
            foreach (var c in current)
            {
                if (stitchTogether.Length > 1)
                {
                    output += stitchTogether + ":";
                    stitchTogether = string.Empty;
                    count++;
                }

                if ("0123456789ABCDEFabcdef".Contains(c))
                {
                    stitchTogether += c.ToString();
                }
            }

            return output + stitchTogether;
        }

        public static bool IsMACAddress(string potential) => !string.IsNullOrWhiteSpace(potential) && Regex.IsMatch(potential, MACRegex);

        public static string ValidateMACAddress(string potential)
        {
            if (!IsMACAddress(potential)) return MACAddressError;
            return null;
        }
    }
}
