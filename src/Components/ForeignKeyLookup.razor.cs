using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Volo.Abp;
using Microsoft.AspNetCore.Components.Rendering;

namespace Volo.Abp.LowCode.Blazor.Components;

/// <summary>
/// Dropdown bound to a string value; the parent gets each pick through SelectedValueChanged, so
/// two-way binding works on SelectedValue.
/// </summary>
public class ForeignKeyLookup : LowCodeComponentBase
{
    [Parameter]
    public string SelectedValue { get; set; } = null!;

    [Parameter]
    public EventCallback<string> SelectedValueChanged { get; set; }

    [Parameter]
    public List<NameValue> Items { get; set; } = new List<NameValue>();
    
    [Parameter]
    public bool Disabled { get; set; } = false;

    [Parameter]
    public bool AllowNull { get; set; } = true;
    
    /// <summary>
    /// The local value is set before notifying the parent so the next render already shows the pick
    /// even if the parent does not rebind.
    /// </summary>
    private async Task OnValueChanged(string value)
    {
        SelectedValue = value;
        await SelectedValueChanged.InvokeAsync(value).ConfigureAwait(false);
    }
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        // Sequence numbers here are fixed per call site; the loop reuses 5 to 8 for every item, so
        // keep them constant when editing.
        __builder.OpenComponent<Blazorise.Select<string>>(0);
        __builder.AddComponentParameter(1, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(SelectedValue));
        __builder.AddComponentParameter(2, "ValueChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, new System.Func<string, System.Threading.Tasks.Task>(OnValueChanged))));
        __builder.AddComponentParameter(3, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Disabled));
        __builder.AddAttribute(4, "ChildContent", (System.MulticastDelegate)new Microsoft.AspNetCore.Components.RenderFragment(BuildItems));
        __builder.CloseComponent();
    }
    private void BuildItems(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
    {
        // An empty Items list renders a select with no options.
        foreach (var item in Items)
        {
            SelectItemRendering.SelectItemBuilder.AddSelectItem(c, 5, 6, item.Value, 7, (__builder3) => {
                __builder3.AddContent(8, item.Name);
            }
            );
        }
    }
}
