using System.Globalization;

namespace MAUIQuaneMex.Converters;

/// <summary>
/// A null or empty thumbnail URL hides the thumbnail.
/// </summary>
public class ThumbnailVisibilityConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        !string.IsNullOrEmpty(value as string);

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
