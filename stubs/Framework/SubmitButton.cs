// Stand-in for the framework's SubmitButton: a submit button that raises Clicked.
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Volo.Abp.BlazoriseUI.Components;

public class SubmitButton : ComponentBase
{
    [Parameter]
    public EventCallback Clicked { get; set; }

    [Parameter]
    public ButtonType Type { get; set; } = ButtonType.Submit;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", Type == ButtonType.Submit ? "submit" : "button");
        builder.AddAttribute(2, "class", "btn btn-primary");
        // Enter in a field of the surrounding form clicks this button too.
        builder.AddAttribute(3, "onclick", Clicked);
        builder.AddContent(4, ChildContent);
        builder.CloseElement();
    }
}
