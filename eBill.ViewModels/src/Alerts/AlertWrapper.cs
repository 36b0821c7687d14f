/*
 * Adapts an alert for display as an HTML message plus a view-level severity. The alert can be
 * built from raw values or by translating a model alert's severity into the view's own severity
 * set.
 */
using eBill.Models.Alerts;

namespace eBill.ViewModels.Alerts
{
    public class AlertWrapper
    {
        public string MessageHtml { get; }
        public AlertSeverity Severity { get; }

        public AlertWrapper(string messageHtml, AlertSeverity severity)
        {
            MessageHtml = messageHtml;
            Severity = severity;
        }

        public AlertWrapper(AlertMessage alert)
        {
            MessageHtml = alert.MessageStringHTML;
            // Error, Info and Warning map across by name; any other model severity falls back to
            // Primary.
            switch (alert.Severity)
            {
                case MessageSeverity.Error:
                    Severity = AlertSeverity.Error;
                    break;
                case MessageSeverity.Info:
                    Severity = AlertSeverity.Info;
                    break;
                case MessageSeverity.Warning:
                    Severity = AlertSeverity.Warning;
                    break;
                default:
                    Severity = AlertSeverity.Primary;
                    break;
            }
        }
    }
}
