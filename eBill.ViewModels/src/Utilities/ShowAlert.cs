/*
 * Message carrying alert text and a title. The request error handler emits it with either a parsed
 * server message or the caller's fallback.
 */
using RaltaTix.Redux;
using System.Reactive.Linq;
using Serilog;

namespace eBill.ViewModels.Utilities
{
    public static class ShowAlert
    {
        public class Msg : IMsg
        {
            public string Message { get; }
            public string Title { get; }
            public Msg(string message, string title)
            {
                Message = message;
                Title = title;
            }
        }
    }
}
