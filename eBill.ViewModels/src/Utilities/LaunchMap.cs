using RaltaTix.Redux;
using System.Reactive.Linq;
using Serilog;

namespace eBill.ViewModels.Utilities
{
    public static class LaunchMap
    {
        /// <summary>
        /// Message carrying an address to show on a map; handling of it happens elsewhere.
        /// </summary>
        public class Msg : IMsg
        {
            public string Address { get; }

            public Msg(string address)
            {
                Address = address;
            }
        }
    }
}
