// Stand-in for Blazorise's layout components (Row, Column, Card, Field, Form, Button, Icon, Tooltip, ...): plain Bootstrap markup.
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazorise;

// One element with a class around the child content.
public abstract class BaseElement : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected virtual string Tag => "div";

    protected abstract string? CssClass { get; }

    protected virtual string? InlineStyle => null;

    // Extra attributes, sequence numbers 3 to 9.
    protected virtual void AddAttributes(RenderTreeBuilder builder)
    {
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, Tag);
        builder.AddAttribute(1, "class", CssClass);
        builder.AddAttribute(2, "style", InlineStyle);
        AddAttributes(builder);
        builder.AddContent(10, ChildContent);
        builder.CloseElement();
    }
}

public class Row : BaseElement
{
    [Parameter] public FluentSpacing? Margin { get; set; }

    protected override string CssClass => Css.Join("row", Margin?.ToString());
}

public class Column : BaseElement
{
    [Parameter] public FluentColumnSize? ColumnSize { get; set; }
    [Parameter] public TextAlignment TextAlignment { get; set; }
    [Parameter] public FluentSpacing? Margin { get; set; }

    /// <summary>
    /// Only End adds a class here, so Start, Center and Justified give none, while Blazorise turns
    /// each of them into its text-alignment class.
    /// </summary>
    protected override string CssClass => Css.Join(
        ColumnSize?.ToString() is { Length: > 0 } size ? size : "col",
        Margin?.ToString(),
        TextAlignment == TextAlignment.End ? "text-end" : null);
}

public class Buttons : BaseElement
{
    protected override string CssClass => "btn-group";
}

public class Card : BaseElement
{
    /// <summary>
    /// The mb-3 margin is fixed in this stub, while Blazorise's Card adds no margin unless one is
    /// given.
    /// </summary>
    protected override string CssClass => "card mb-3";
}

public class CardBody : BaseElement
{
    protected override string CssClass => "card-body";
}

public class Fields : BaseElement
{
    [Parameter] public bool Horizontal { get; set; }

    protected override string? CssClass => Horizontal ? "row" : null;
}

public class Addons : BaseElement
{
    protected override string CssClass => "input-group";
}

// Bootstrap 5 input groups take the input and the buttons as direct children, so an addon adds no element.
public class Addon : ComponentBase
{
    [Parameter] public AddonType AddonType { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

public class Field : BaseElement
{
    protected override string CssClass => "mb-3";
}

public class FieldLabel : BaseElement
{
    protected override string Tag => "label";

    protected override string CssClass => "form-label";
}

// A form whose submit never reloads the page; a submit button's click does the work.
public class Form : BaseElement
{
    protected override string Tag => "form";

    protected override string? CssClass => null;

    protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddEventPreventDefaultAttribute(3, "onsubmit", true);
}

public class Heading : BaseElement
{
    [Parameter] public HeadingSize Size { get; set; } = HeadingSize.Is3;

    protected override string Tag => $"h{(int)Size}";

    protected override string? CssClass => null;
}

public class Badge : BaseElement
{
    [Parameter] public Color Color { get; set; }

    protected override string Tag => "span";

    protected override string CssClass => Css.Join("badge", Css.Of(Color) is { } c ? "text-bg-" + c : null);
}

// The text reaches the page as the title of a wrapper span; multiline text is markup, shown as plain lines.
public class Tooltip : BaseElement
{
    [Parameter] public string? Text { get; set; }
    [Parameter] public bool Multiline { get; set; }
    [Parameter] public TooltipPlacement Placement { get; set; }

    protected override string Tag => "span";

    protected override string CssClass => "d-inline-block";

    protected override void AddAttributes(RenderTreeBuilder builder)
    {
        var text = Multiline && Text is not null
            ? WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Text, "<hr[^>]*>", "――――――――"), "<[^>]+>", ""))
            : Text;
        builder.AddAttribute(3, "title", text);
        builder.AddAttribute(4, "data-bs-placement", Placement.ToString().ToLowerInvariant());
    }
}

public class Icon : ComponentBase
{
    [Parameter] public object? Name { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Only these four names are mapped; any other IconName gives its enum name as the Font
        // Awesome class, such as "fa fa-Edit", while Blazorise maps every IconName through its
        // icon provider.
        var name = Name switch
        {
            IconName.Add => "plus",
            IconName.Search => "search",
            IconName.Download => "download",
            IconName.AngleLeft => "angle-left",
            _ => Name?.ToString()
        };
        builder.OpenElement(0, "i");
        builder.AddAttribute(1, "class", $"fa fa-{name}");
        builder.AddAttribute(2, "aria-hidden", "true");
        builder.CloseElement();
    }
}

public class Button : ComponentBase
{
    [Parameter] public Color Color { get; set; }
    [Parameter] public bool Outline { get; set; }
    [Parameter] public Size? Size { get; set; }
    [Parameter] public ButtonType Type { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> Clicked { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    // id, title, style and the like go onto the button; values that are not strings render as their ToString().
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object>? Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var color = Css.Of(Color);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", Type.ToString().ToLowerInvariant());
        builder.AddAttribute(2, "class", Css.Join("btn", color is null ? null : (Outline ? "btn-outline-" : "btn-") + color, Css.Of(Size) is { } s ? "btn-" + s : null));
        builder.AddMultipleAttributes(3, Attributes);
        builder.AddAttribute(4, "onclick", Clicked);
        builder.AddContent(5, ChildContent);
        builder.CloseElement();
    }
}
