/*
 * Binding converter that negates a bool in both directions, so one instance serves two-way
 * bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalvaNia.Converters
{
    /// <summary>
    /// Inverte o valor booleano do binding.
    /// </summary>
    public class InvertBoolenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws for null or any value that is not a bool.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
