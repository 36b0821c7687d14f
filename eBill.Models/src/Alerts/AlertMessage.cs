/*
 * Carries one alert for display: its message as HTML, plus a severity and a message type.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models.Alerts;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class AlertMessage
{
    public string MessageStringHTML { get; set; }

    public MessageSeverity Severity { get; set; }

    public MessageType Type { get; set; }
}
