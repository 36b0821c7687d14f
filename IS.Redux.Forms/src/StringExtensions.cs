using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IS.Redux.Forms
{
    public static class StringExtensions
    {
        /// <summary>
        /// The reverse of string.Format: the parts of the string that stand at the format's
        /// placeholders, in order, or an empty list when the string does not fit the format.
        /// "LoginPage".Unformat("{0}Page") gives ["Login"].
        /// </summary>
        public static IList<string> Unformat(this string value, string format)
        {
            var pattern = string.Join("(.+?)", Regex.Split(format, @"\{\d+\}").Select(Regex.Escape));
            var match = Regex.Match(value, "^" + pattern + "$");
            return match.Success
                ? match.Groups.Cast<Group>().Skip(1).Select(group => group.Value).ToList()
                : new List<string>();
        }
    }
}
