/*
 * Message type carrying a phone number string through the message stream; it holds the number and
 * has no behavior.
 */
using RaltaTix.Redux;
using System.Reactive.Linq;
using Serilog;

namespace eBill.ViewModels.Utilities
{
    public static class DialNumber
    {
        public class Msg : IMsg
        {
            public string Number { get; }

            public Msg(string number)
            {
                Number = number;
            }
        }
    }
}
