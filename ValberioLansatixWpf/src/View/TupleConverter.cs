/*
 * Joins two bound values into the Tuple<object, object> that the script builder's commands take as
 * their parameter (label or index first, value second).
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Valberio.Lansatix.Wpf.View
{
    public class TupleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return new Tuple<object, object>(values[0], values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
