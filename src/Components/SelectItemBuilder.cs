using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Volo.Abp.LowCode.Blazor.Components.SelectItemRendering;

/// <summary>
/// Adds one option of a string select to a render tree, for components built in BuildRenderTree.
/// </summary>
public static class SelectItemBuilder
{
    public static void AddSelectItem(
        RenderTreeBuilder builder,
        int sequence,
        int valueSequence,
        string value,
        int childContentSequence,
        RenderFragment childContent)
    {
        builder.OpenComponent<SelectItem<string>>(sequence);
        builder.AddComponentParameter(valueSequence, "Value", value);
        builder.AddComponentParameter(childContentSequence, "ChildContent", childContent);
        builder.CloseComponent();
    }
}
