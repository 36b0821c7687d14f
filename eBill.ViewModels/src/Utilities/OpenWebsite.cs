using RaltaTix.Redux;
using System.Reactive.Linq;
using Serilog;

namespace eBill.ViewModels.Utilities
{
    public static class OpenWebsite
    {
        /// <summary>
        /// Message carrying a website to open; handling of it happens elsewhere.
        /// </summary>
        public class Msg : IMsg
        {
            public string Website { get; }

            public Msg(string website)
            {
                Website = website;
            }
        }
    }
}
