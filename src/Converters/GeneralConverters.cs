/*
 * Three stateless converters for XAML bindings: one negates a bool, one tests an int for zero, and
 * one picks one of two strings by a bool. The binding's parameter turns on the inversion or
 * supplies the strings. Only the bool negation also converts back.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace MiridorApp.Converters;

public class InverseBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null or non-bool value gives false, not true.
        return value is bool flag && !flag;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool flag && !flag;
    }
}

public class IntToZeroBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        bool isZero = value switch
        {
            int number => number == 0,
            _ => false
        };
        // Any parameter whose text is "invert" flips the result. For example, 5 gives true, and so
        // does a non-int value.
        return parameter?.ToString() == "invert" ? !isZero : isZero;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotImplementedException();
}

public class BoolToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A parameter of "On|Off" maps true to "On" and anything else, null included, to "Off".
        // Any segments after the second are ignored.
        var strings = parameter?.ToString()?.Split('|') ?? Array.Empty<string>();
        if (strings.Length < 2)
            return string.Empty;

        return value is bool b && b ? strings[0] : strings[1];
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotImplementedException();
}
