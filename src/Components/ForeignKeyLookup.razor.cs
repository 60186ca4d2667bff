/*
 * Renders a Blazorise string select whose options come from Items, each shown by its Name and
 * keyed by its Value. Binding runs both ways: the select's ValueChanged calls OnValueChanged,
 * which stores the choice in SelectedValue and then raises SelectedValueChanged so a parent
 * binding gets it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Volo.Abp;
using Microsoft.AspNetCore.Components.Rendering;

namespace Volo.Abp.LowCode.Blazor.Components;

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
    /// Stores the value locally before notifying the parent, so the next render of this component
    /// already shows the new choice.
    /// </summary>
    private async Task OnValueChanged(string value)
    {
        SelectedValue = value;
        await SelectedValueChanged.InvokeAsync(value).ConfigureAwait(false);
    }
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Blazorise.Select<string>>(0);
        builder.AddComponentParameter(1, "Value", SelectedValue);
        builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValueChanged));
        builder.AddComponentParameter(3, "Disabled", Disabled);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildItems);
        builder.CloseComponent();
    }
    private void BuildItems(RenderTreeBuilder builder)
    {
        foreach (var item in Items)
        {
            // Each pass of the loop reuses sequence numbers 5 to 8, because Blazor's diffing keys
            // sequence numbers to source position, not to iteration.
            SelectItemRendering.SelectItemBuilder.AddSelectItem(builder, 5, 6, item.Value, 7, (itemBuilder) => {
                itemBuilder.AddContent(8, item.Name);
            }
            );
        }
    }
}
