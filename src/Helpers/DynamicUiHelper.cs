using System;

namespace Volo.Abp.LowCode.Blazor.Helpers;

/// <summary>
/// Helper class for dynamic UI resources
/// </summary>
public static class DynamicUiHelper
{
    /// <summary>
    /// Gets the display label for a filter field (adds min/max suffix if needed)
    /// </summary>
    public static string GetFilterLabel(string filterName)
    {
        if (filterName.EndsWith(DynamicFilterConstants.MinSuffix))
        {
            return filterName.Replace(DynamicFilterConstants.MinSuffix, "") + " (min)";
        }

        if (filterName.EndsWith(DynamicFilterConstants.MaxSuffix))
        {
            return filterName.Replace(DynamicFilterConstants.MaxSuffix, "") + " (max)";
        }

        return filterName;
    }

    /// <summary>
    /// Safely parses a string value to the specified type
    /// </summary>
    public static T? ParseValue<T>(string value) where T : struct
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        try
        {
            var type = typeof(T);

            if (type == typeof(int))
            {
                return int.TryParse(value, out var intValue) ? (T?)(object)intValue : null;
            }

            if (type == typeof(long))
            {
                return long.TryParse(value, out var longValue) ? (T?)(object)longValue : null;
            }

            if (type == typeof(decimal))
            {
                return decimal.TryParse(value, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out var decimalValue) ? (T?)(object)decimalValue : null;
            }

            if (type == typeof(DateTime))
            {
                return DateTime.TryParse(value, out var dateTimeValue) ? (T?)(object)dateTimeValue : null;
            }

            if (type == typeof(bool))
            {
                return bool.TryParse(value, out var boolValue) ? (T?)(object)boolValue : null;
            }

            // Other struct types go through Convert.ChangeType, and the catch turns its exceptions
            // into null.
            return (T)Convert.ChangeType(value, typeof(T));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Formats a value for API serialization
    /// </summary>
    public static string FormatValue<T>(T? value) where T : struct
    {
        if (!value.HasValue)
            return null;

        if (typeof(T) == typeof(decimal))
        {
            return ((decimal)(object)value).ToString(
                System.Globalization.CultureInfo.InvariantCulture);
        }

        return value.ToString();
    }

    /// <summary>
    /// Formats a DateTime value for API serialization
    /// </summary>
    public static string FormatDate(DateTime? value)
    {
        if (!value.HasValue)
            return null;

        // Only the date part is kept, so any time of day is dropped, e.g. a value at 14:30 on 2
        // March gives "...-03-02".
        return value.Value.ToString("yyyy-MM-dd");
    }
}
