/*
 * Converts a nullable bool binding value to a WPF Visibility and back. True or null shows the
 * element, and false hides it while it keeps its layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VallaLio.Business.Membership.Loged.View.Helper
{
	public class IsAuthenticatedToVisibility : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				return Visibility.Visible;
			}

			return ((bool)value) ? Visibility.Visible : Visibility.Hidden;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null Visibility maps back to true, matching Convert's null-as-visible rule; Hidden
			// and Collapsed both give false.
			if (value == null)
			{
				return true;
			}

			var visibility = (Visibility)value;
			return (visibility == Visibility.Visible);
		}
	}
}
