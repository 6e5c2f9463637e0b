using System;
using System.Windows.Data;
using System.Windows.Media;

namespace SydaTia.Converters
{
    /// <summary>
    /// Chooses menu text colour from the selected state and the menu level.
    /// </summary>
    public class MenuItemForeColorConverter:  IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the source binding has no value to provide for conversion.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // values[0] and values[1] must be present as a bool and a MenuItemType; an unset
            // source (DependencyProperty.UnsetValue) or a missing value gives null.
            if (values != null && values.Length > 1 && values[0] is bool && values[1] is MenuItemType)
            {
                bool isSelected =(bool) values[0];
                MenuItemType type = (MenuItemType)values[1];
                switch (type)
                {
                    case MenuItemType.FirstLevel:
                        if (isSelected)
                        {
                            // Selected items get purple shades, unselected ones grey; second-level
                            // items use darker shades than first-level ones.
                            return new SolidColorBrush(Color.FromArgb(255, 178, 12,216 ));
                        }
                        else
                        {
                            return new SolidColorBrush(Color.FromArgb(255, 95, 95, 95));
                        }
                    case MenuItemType.SecondLevel:
                        if (isSelected) 
                        {
                            return new SolidColorBrush(Color.FromArgb(255, 137, 0, 207));
                        }
                        else
                        {
                            return new SolidColorBrush(Color.FromArgb(255, 54, 54, 54));
                        }
                    // Other menu levels fall through to null, so the binding falls back to its own
                    // default.
                    default:
                        break;
                }
                
            }
            
            return null;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <param name="value">The value that the binding target produces.</param><param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
