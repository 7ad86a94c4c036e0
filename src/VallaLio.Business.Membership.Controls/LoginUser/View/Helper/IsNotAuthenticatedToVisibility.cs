/*
 * Converts a bool binding to a Visibility: true or null gives Visible, and false gives Hidden,
 * which keeps the element's layout space instead of collapsing it. ConvertBack maps Visible or
 * null to true and maps Hidden or Collapsed to false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace VallaLio.Business.Membership.LoginUser.View.Helper
{
    public class IsNotAuthenticatedToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Visible;
            }
           
            bool visible = (bool)value;

            return visible ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return true;
            }

            Visibility visibility = (Visibility)value;

            return visibility == Visibility.Visible;
        }   
    }
}
