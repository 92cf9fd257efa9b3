/*
 * Builds text from a PageRead by putting LastReadPage and PageCount into the STR_0OF1 resource
 * format. When no last read page is set it gives empty text; ConvertBack returns its input.
 */
using System;
using System.Windows.Data;
using DE.ViewModel;
using DE.Properties;

namespace DE
{
    public class PageReadToStringConverter : IValueConverter
    {

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            PageRead read = (PageRead)value;
            // Null, empty or whitespace-only LastReadPage gives empty text; PageCount is not
            // checked.
            if (read.LastReadPage != null && !read.LastReadPage.Trim().Equals(string.Empty))
            {
                return string.Format(Resources.STR_0OF1, read.LastReadPage, read.PageCount);
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
