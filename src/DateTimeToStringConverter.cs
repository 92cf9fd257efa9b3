/*
 * Formats a bound DateTime as abbreviated month, day, year and 12-hour time with AM/PM;
 * ConvertBack passes the value back unchanged.
 */
using System;
using System.Windows.Data;
using DE.Model.Utils;
using DE.Properties;

namespace DE
{
    public class DateTimeToStringConverter : IValueConverter
    {

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime time = (DateTime)value;
            // Zero ticks, the value of default(DateTime), shows as empty text.
            if (time.Ticks != 0) return string.Format("{0:MMM d, yyyy, h:mm tt}", time);
            else return string.Empty;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
