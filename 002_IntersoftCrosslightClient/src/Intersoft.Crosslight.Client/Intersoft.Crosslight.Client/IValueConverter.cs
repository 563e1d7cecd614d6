/*
 * Converts binding values to a target type and back, given a parameter and a culture.
 */
using System;
using System.Globalization;

namespace Intersoft.Crosslight
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
