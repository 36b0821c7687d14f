/*
 * Formats a time-of-day TimeSpan as a 12-hour clock string with a two-digit hour and minute and an
 * AM or PM suffix.
 */
using System;
using IS.Widgets.Converters;

namespace eBill.Forms.Converters
{
    public class TimeSpanToTimeOfDayConverter : ConverterBase<TimeSpan, string>
    {
        protected override string Convert(TimeSpan value)
        {
            var moment = "PM";
            var hour = value.Hours;
            var minute = value.Minutes;

            // Hours 0 and 12 both show as 12, so 00:30 gives 12:30 AM, 12:15 gives 12:15 PM, and
            // 13:05 gives 01:05 PM.
            if (value.TotalHours < 12)
            {
                moment = "AM";
            }
            else
            {
                hour = value.Hours % 12;
            }

            if (hour == 0)
            {
                hour = 12;
            }

            return $"{hour:D2}:{minute:D2} {moment}";
        }
    }
}
