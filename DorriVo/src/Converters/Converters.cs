/*
 * WPF binding converters: one builds a four-segment path outline from a ContentPresenter's size,
 * others turn enums into description text, strings or Uris into bitmap images, text into a
 * remaining-character count, and presence strings into capitalized labels. The two multi-value
 * converters read the same pair of bindings, a bool flag and an object, and apply the same
 * decision to a background and a foreground brush. None keeps state between calls, and most
 * ConvertBack methods throw.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DorriVo.Common;
using Media = System.Windows.Media;

namespace NORVITRO.Converters
{
    public class ContentToPathConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a ContentPresenter or the cast throws; only its ActualWidth and
        /// ActualHeight are read, so a presenter not yet measured gets the fallback sizes.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PathSegmentCollection segment = new PathSegmentCollection(4);
            ContentPresenter content = (ContentPresenter)value;
            const double coef = 1.4;
            // Each dimension of 10 or less falls back to 10: height 20 gives offset 28, and width
            // 100 gives a run of 125.
            double offset = content.ActualHeight > 10 ? coef * content.ActualHeight : 10;
            double sgmentlenght = content.ActualWidth > 10 ? 1.25 * content.ActualWidth : 10;
            // With offset 28 and run 125: line to (1, 19.6), curve to (8.4, 28), line to (125,
            // 28), then curve up to (161.4, 0); each curve's control points line up with the
            // adjoining straight segment, so the joins are smooth.
            segment.Add(new LineSegment(new System.Windows.Point(1, 0.7 * offset), true));
            segment.Add(new BezierSegment(new System.Windows.Point(1, 0.9 * offset), new System.Windows.Point(0.1 * offset, offset), new System.Windows.Point(0.3 * offset, offset), true));
            segment.Add(new LineSegment(new System.Windows.Point(sgmentlenght, offset), true));
            segment.Add(new BezierSegment(new System.Windows.Point(sgmentlenght + 0.6 * offset, offset), new System.Windows.Point(sgmentlenght + offset, 0), new System.Windows.Point(sgmentlenght + offset * 1.3, 0), true));
            return segment;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class EnumDescriptionConverter : IValueConverter
    {
        /// <summary>
        /// Reads only the member's first custom attribute: none yields the member name, a
        /// DescriptionAttribute yields its Description, and any other attribute yields null, which
        /// Convert turns back into the name.
        /// </summary>
        private string GetEnumDescription(Enum enumObj)
        {
            if (enumObj == null)
                return string.Empty;
            FieldInfo fieldInfo = enumObj.GetType().GetField(enumObj.ToString());
            object[] attribArray = fieldInfo.GetCustomAttributes(false);
            if (attribArray.Length == 0)
            {
                return enumObj.ToString();
            }
            DescriptionAttribute attrib = attribArray[0] as DescriptionAttribute;
            if (attrib != null)
                return attrib.Description;
            return null;
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value returns null; a non-enum value throws InvalidCastException.
            Enum myEnum = (Enum)value;
            if (myEnum == null)
            {
                return null;
            }
            string description = GetEnumDescription(myEnum);
            if (!String.IsNullOrEmpty(description))
            {
                return description;
            }

            return myEnum.ToString();
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }

    public class ImageToSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The target type must be exactly ImageSource; any other target, even a subclass such
            // as BitmapSource, gets the value back unchanged.
            if (targetType != typeof(ImageSource)) return value;

            try
            {
                switch (value)
                {
                    case string uri:
                        // RelativeOrAbsolute accepts both relative paths and absolute URIs; a
                        // malformed string throws into the catch.
                        return new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                    case Uri imageUri:
                        return new BitmapImage(imageUri);
                }
            }
            catch (Exception e)
            {
                // Failures are only written to the console, and the original value is returned, as
                // for values that are neither string nor Uri.
                Console.Write(e.ToString());
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    public class TextCharCountConverter : IValueConverter
    {
        private const int _limit = 100;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Surrounding whitespace is not counted: "  hello " yields 95, and text longer than
            // 100 goes negative, such as -20 for 120 characters.
            var tempMsg = value.ToString().Trim();
            if (!string.IsNullOrWhiteSpace(tempMsg))
            {
                return (_limit - tempMsg.Length);
            }
            return _limit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

    }

    public class BackgroundConverter : IMultiValueConverter
    {
        /// <summary>
        /// Null and DependencyProperty.UnsetValue both count as missing, giving a false flag and a
        /// null object; at least two values are required.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool enableAvailColor = false;
            object presenceModelDetails = null;
            BrushConverter groupColor = new BrushConverter();
            SolidColorBrush colorIndicator = new SolidColorBrush(Colors.White);
            enableAvailColor = (values[0] != null && values[0] != DependencyProperty.UnsetValue) ? (bool)values[0] : enableAvailColor;
            presenceModelDetails = (values[1] != null && values[1] != DependencyProperty.UnsetValue) ? values[1] : null;

            // Flag off gives white; flag on gives the fixed hex brush only when the second value
            // is missing.
            if (!enableAvailColor)

                return colorIndicator;

            if (presenceModelDetails == null)

                return (Brush)groupColor.ConvertFrom("#315CBB");
            else
                return colorIndicator;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ForegroundConverter : IMultiValueConverter
    {
        /// <summary>
        /// Same inputs and decision as BackgroundConverter: black by default, white only when the
        /// flag is on and the second value is missing, the case where the background takes the hex
        /// brush.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool enableAvailColor = false;
            object presenceModelDetails = null;
            SolidColorBrush colorIndicator = new SolidColorBrush(Colors.Black);
            enableAvailColor = (values[0] != null && values[0] != DependencyProperty.UnsetValue) ? (bool)values[0] : enableAvailColor;
            presenceModelDetails = (values[1] != null && values[1] != DependencyProperty.UnsetValue) ? values[1] : null;

            if (!enableAvailColor)

                return colorIndicator;

            if (presenceModelDetails == null)

                return new SolidColorBrush(Colors.White);
            else
                return colorIndicator;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class CaseConverter : IValueConverter
    {
        public CaseConverter()
        {

        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string presenceStr = value as string;
            if (!string.IsNullOrEmpty(presenceStr))
            {
                // Matching is case-sensitive, so "Online" is not mapped and is only capitalized.
                switch (presenceStr)
                {
                    case "online":
                        presenceStr = DorriVo.Common.Properties.Resources.TextAvailable;
                        break;
                    case "away":
                        presenceStr = DorriVo.Common.Properties.Resources.TextAway;
                        break;
                    case "busy":
                        presenceStr = DorriVo.Common.Properties.Resources.StrBusy;
                        break;
                    default: break;
                }
                // Capitalizes whatever string comes out of the switch, so "offline" becomes
                // "Offline"; char.ToUpper uses the current culture, not the culture parameter.
                presenceStr = char.ToUpper(presenceStr[0]) + presenceStr.Substring(1);
            }
            return presenceStr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
