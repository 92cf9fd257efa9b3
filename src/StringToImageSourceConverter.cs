/*
 * Turns a path string into an ImageSource for binding after passing it through
 * ModelUtils.GetRawPath; ConvertBack returns its input.
 */
using System;
using System.Windows.Data;
using DE.Model.Utils;
using System.Windows.Media;

namespace DE
{
    public class StringToImageSourceConverter : IValueConverter
    {

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            String path = ModelUtils.GetRawPath((string)value);
            // A null or empty raw path gives null, so the binding gets no image.
            return path != "" && path != null ? new ImageSourceConverter().ConvertFromString(path) : null;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

    }
}
