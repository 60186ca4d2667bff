// Stand-in for Blazorise's enumerations the module names, plus the CSS helpers that map them to Bootstrap classes.
using System.Globalization;

namespace Blazorise;

public enum Color { Default, Primary, Secondary, Success, Info, Light }

public enum Size { Small }

public enum IconName { Add, Search, Download, AngleLeft }

public enum ModalSize { Default, ExtraLarge }

public enum ModalRenderMode { Default, LazyReload }

public enum CloseReason { UserClosing, EscapeClosing, FocusLostClosing }

public enum TextAlignment { Default, End }

public enum HeadingSize { Is3 = 3 }

public enum AddonType { Body, End }

// Submit is what a submit button built on Button renders, so Enter in a Form saves.
public enum ButtonType { Button, Submit }

public enum TooltipPlacement { Top }

internal static class Css
{
    public static string Join(params string?[] parts) => string.Join(' ', parts.Where(p => !string.IsNullOrEmpty(p)));

    public static string? Of(Color color) => color == Color.Default ? null : color.ToString().ToLowerInvariant();

    public static string? Of(Size? size) => size is null ? null : "sm";

    // The text of a value as inputs and options carry it; empty for null.
    public static string Text(object? value) => value switch
    {
        null => "",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString() ?? ""
    };

    // Text back into TValue: empty is null (default), anything unparsable too.
    public static T Parse<T>(string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return default!;
        }

        if (typeof(T) == typeof(string))
        {
            return (T)(object)text;
        }

        try
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text)!;
        }
        catch (Exception e) when (e is FormatException or ArgumentException or OverflowException)
        {
            return default!;
        }
    }
}
