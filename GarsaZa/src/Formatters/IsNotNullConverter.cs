/*
 * Binding converter that yields true for any non-null value and false for null; converting back
 * always throws, so bindings using it must be one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GarsaZa.Formatters
{
	public class IsNotNullConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value != null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
		}
	}
}
