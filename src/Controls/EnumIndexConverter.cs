using System;
using System.Globalization;
using System.Windows.Data;

namespace AutoMate.Plugins.Email.UI.Controls
{
    /// <summary>
    /// Binds a combo box's or tab control's SelectedIndex to an enum, whose members are in the order
    /// of the items.
    /// </summary>
    public class EnumIndexConverter : IValueConverter
    {
        public static readonly EnumIndexConverter Instance = new EnumIndexConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? -1 : System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = (int)value;
            return index < 0 ? Binding.DoNothing : Enum.ToObject(targetType, index);
        }
    }
}
