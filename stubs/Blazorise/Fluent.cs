// Stand-in for Blazorise's fluent sizes (ColumnSize, Margin, Padding): each chain gives its Bootstrap classes.
namespace Blazorise;

/// <summary>
/// Only sizes 3, 6 and 12 exist in this stub, while Blazorise's ColumnSize also offers Is1 to Is12
/// and more.
/// </summary>
public static class ColumnSize
{
    public static FluentColumnSize Is3 => new FluentColumnSize().Is3;
    public static FluentColumnSize Is6 => new FluentColumnSize().Is6;
    public static FluentColumnSize Is12 => new FluentColumnSize().Is12;
    public static FluentColumnSize IsFull => new FluentColumnSize().IsFull;
}

// Is6.OnDesktop.Is12.OnMobile gives "col-lg-6 col-12"; a size with no breakpoint after it applies to all.
public sealed class FluentColumnSize
{
    private readonly string _done;
    private readonly string? _pending;

    internal FluentColumnSize(string done = "", string? pending = null)
    {
        _done = done;
        _pending = pending;
    }

    public FluentColumnSize Is3 => Next("3");
    public FluentColumnSize Is6 => Next("6");
    public FluentColumnSize Is12 => Next("12");
    public FluentColumnSize IsFull => Next("12");
    public FluentColumnSize OnDesktop => new(Css.Join(_done, $"col-lg-{_pending}"));
    public FluentColumnSize OnMobile => new(Css.Join(_done, $"col-{_pending}"));

    private FluentColumnSize Next(string size) => new(ToString(), size);

    public override string ToString() => _pending is null ? _done : Css.Join(_done, $"col-{_pending}");
}

/// <summary>
/// This stub has only sizes 1 and 3, while Blazorise's Margin also offers Is0 to Is5 and IsAuto.
/// </summary>
public static class Margin
{
    public static FluentSpacing Is1 => new("m", 1);
    public static FluentSpacing Is3 => new("m", 3);
}

public static class Padding
{
    public static FluentSpacing Is3 => new("p", 3);
}

// Margin.Is3.FromBottom gives "mb-3", Padding.Is3 gives "p-3".
public sealed class FluentSpacing
{
    private readonly string _prefix;
    private readonly int _size;

    internal FluentSpacing(string prefix, int size)
    {
        _prefix = prefix;
        _size = size;
    }

    public FluentSpacing FromBottom => new(_prefix[..1] + "b", _size);

    public override string ToString() => $"{_prefix}-{_size}";
}
