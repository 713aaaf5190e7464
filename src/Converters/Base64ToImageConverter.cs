/*
 * Converts bound values one way for bindings: a Base64 string into an image source, and any value
 * into a bool.
 */
using System.Globalization;

namespace MiridorApp.Converters;

public class Base64ToImageConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Non-string, null or empty input gives no image instead of an error; malformed Base64
        // throws in FromBase64String and is caught below, also giving null.
        if (value is not string base64 || string.IsNullOrEmpty(base64))
            return null;

        try
        {
            var bytes = System.Convert.FromBase64String(base64);
            // A fresh MemoryStream over the same decoded bytes is made each time the factory runs,
            // so the image can be read again.
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }
        catch
        {
            return null;
        }
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}

public class NotNullBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // An empty string counts as false, like null.
        if (value is string s) return !string.IsNullOrEmpty(s);
        return value != null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
