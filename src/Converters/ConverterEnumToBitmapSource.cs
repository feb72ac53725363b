/*
 * Converts a WPFMessageBoxImage value into a frozen WPF BitmapSource of the matching Windows
 * system icon for use in bindings. The conversion is one-way.
 */
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Interop;
using System;
using System.Windows;
using System.Globalization;
using static Miviro.SiriusConfig.Enums;


namespace Miviro.SiriusConfig.Converters
{
    public class ConverterEnumToBitmapSource : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a WPFMessageBoxImage, null included, yields null, so the bound
            // image stays empty.
            if (!(value is WPFMessageBoxImage))
            {
                return null;
            }
            if (value == null)
            {
                return null;
            }

            Bitmap result;

            switch ((WPFMessageBoxImage)value)
            {
                case WPFMessageBoxImage.Error:
                    result = SystemIcons.Error.ToBitmap();
                    break;
                case WPFMessageBoxImage.Asterisk:
                    result = SystemIcons.Asterisk.ToBitmap();
                    break;
                case WPFMessageBoxImage.Exclamation:
                    result = SystemIcons.Exclamation.ToBitmap();
                    break;
                case WPFMessageBoxImage.Hand:
                    result = SystemIcons.Hand.ToBitmap();
                    break;
                case WPFMessageBoxImage.Information:
                    result = SystemIcons.Information.ToBitmap();
                    break;
                case WPFMessageBoxImage.Question:
                    result = SystemIcons.Question.ToBitmap();
                    break;
                case WPFMessageBoxImage.Shield:
                    result = SystemIcons.Shield.ToBitmap();
                    break;
                case WPFMessageBoxImage.Warning:
                    result = SystemIcons.Warning.ToBitmap();
                    break;
                // Enum values without a case here also produce no image.
                default:
                    return null;
            }

            // GetHbitmap creates a separate GDI bitmap handle that the caller must free. It is
            // released with DeleteObject only after the BitmapSource has been built from it.
            IntPtr hBitmap = result.GetHbitmap();

            BitmapSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            // Freezing makes the bitmap read-only, so it can be shared with and rendered on other
            // threads.
            wpfBitmap.Freeze();
            DllImports.DeleteObject(hBitmap);
            // The GDI+ bitmap from ToBitmap holds a handle of its own, released here as well.
            result.Dispose();
            return wpfBitmap;
        }

        /// <summary>
        /// Converting an image back to the enum is not supported and throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
