// Stand-in for Blazorise's Dropdown, DropdownToggle, DropdownMenu and DropdownItem: the toggle opens and closes the menu, an item click closes it.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazorise;

/// <summary>
/// Opens and closes only through its toggle and items; a click elsewhere leaves the menu open in
/// this stub, whereas Blazorise's dropdown closes on an outside click.
/// </summary>
public class Dropdown : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    internal bool Visible { get; private set; }

    internal void SetVisible(bool visible)
    {
        Visible = visible;
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "btn-group");
        // Not fixed: the toggle and the menu re-render when the dropdown does.
        builder.OpenComponent<CascadingValue<Dropdown>>(2);
        builder.AddComponentParameter(3, "Value", this);
        builder.AddComponentParameter(4, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}

public class DropdownToggle : ComponentBase
{
    [Parameter] public Color Color { get; set; }
    [Parameter] public bool Outline { get; set; }
    [Parameter] public Size? Size { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [CascadingParameter] private Dropdown? Dropdown { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var color = Css.Of(Color);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", Css.Join("btn", color is null ? null : (Outline ? "btn-outline-" : "btn-") + color, Css.Of(Size) is { } s ? "btn-" + s : null, "dropdown-toggle"));
        builder.AddAttribute(3, "aria-expanded", Dropdown?.Visible == true ? "true" : "false");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Dropdown?.SetVisible(!Dropdown.Visible)));
        builder.AddContent(5, ChildContent);
        builder.CloseElement();
    }
}

public class DropdownMenu : BaseElement
{
    [CascadingParameter] private Dropdown? Dropdown { get; set; }

    private bool Visible => Dropdown?.Visible == true;

    protected override string CssClass => Visible ? "dropdown-menu show" : "dropdown-menu";

    // Placed under the toggle without Bootstrap's script; hidden inline so no CSS is needed.
    protected override string InlineStyle => Visible ? "top: 100%; left: 0" : "display: none";
}

public class DropdownItem : ComponentBase
{
    [Parameter] public EventCallback<object> Clicked { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [CascadingParameter] private Dropdown? Dropdown { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "dropdown-item");
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickAsync));
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }

    private Task OnClickAsync()
    {
        Dropdown?.SetVisible(false);
        // Always passes null; Blazorise's item has a Value parameter that Clicked receives.
        return Clicked.InvokeAsync(null);
    }
}
