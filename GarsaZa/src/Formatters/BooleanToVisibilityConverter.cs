using System;
using System.Windows;
using System.Windows.Data;

namespace GarsaZa.Formatters
{

	/// <summary>
	/// The converter that is use to convert true/false instead of visible/hidden.
	/// </summary>
	public class BooleanToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Converts the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">The element type.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The parameter works as an invert flag. With no parameter, true shows the element;
			// with "true", "yes" or "1" (any case, spaces trimmed), false shows it. A non-string
			// parameter throws on the cast.
			bool param = ToBoolean((string)parameter);
			// Null and non-bool values count as false.
			bool val = ((value is bool) && ((bool)value));
			return (val != param) ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Not implemented, always returns null.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">The target type.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		/// <summary>
		/// Converts string value into boolean.
		/// </summary>
		/// <param name="str">The string.</param>
		private static bool ToBoolean(string str)
		{
			if (String.IsNullOrEmpty(str)) return false;

			string value = str.ToLower().Trim();
			return (value == "true" || value == "yes" || value == "1");
		}
	}
}
