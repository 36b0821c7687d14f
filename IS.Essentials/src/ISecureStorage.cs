using System.Collections.Generic;
using System.Threading.Tasks;

namespace IS.Essentials
{
    /// <summary>
    /// Key/value pairs the device keeps encrypted (the login token, the company and the theme).
    /// </summary>
    public interface ISecureStorage
    {
        /// <summary> The values held for the keys; a key with no value is absent from the result. </summary>
        Task<IDictionary<string, string>> GetValues(IEnumerable<string> keys);

        Task SaveValues(IDictionary<string, string> values);

        Task SaveValue(string key, string value);

        void ClearValue(string key);
    }
}
