// Stand-in for Blazorise.Components' Autocomplete: a text box that raises ReadData as the user types and lists Data under it to pick from.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazorise.Components;

// The token is cancelled once a newer search has started.
public class AutocompleteReadDataEventArgs(string? searchValue, CancellationToken cancellationToken) : EventArgs
{
    public string? SearchValue { get; } = searchValue;
    public CancellationToken CancellationToken { get; } = cancellationToken;
}

public class Autocomplete<TItem, TValue> : ComponentBase, IDisposable
{
    private string? _search;
    private bool _open;
    private CancellationTokenSource? _cts;
    private TValue? _readFor;

    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public Func<TItem, string>? TextField { get; set; }
    [Parameter] public Func<TItem, TValue>? ValueField { get; set; }
    [Parameter] public TValue SelectedValue { get; set; } = default!;
    [Parameter] public EventCallback<TValue> SelectedValueChanged { get; set; }
    [Parameter] public EventCallback<AutocompleteReadDataEventArgs> ReadData { get; set; }
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public int MinSearchLength { get; set; } = 1;

    // Typed text stays in the box when the user leaves it; otherwise the box goes back to the selected item's text.
    [Parameter] public bool FreeTyping { get; set; }

    // The items of Data that hold the selected value.
    private IEnumerable<TItem> SelectedItems =>
        Data?.Where(i => EqualityComparer<TValue>.Default.Equals(ValueField!(i), SelectedValue)) ?? [];

    // The selected item's text, found in Data by value; else the raw value.
    private string SelectedText => SelectedItems.Select(i => TextField!(i)).FirstOrDefault() ?? SelectedValue?.ToString() ?? "";

    // With MinSearchLength 0, a selected value that Data doesn't hold is read once with an empty search, so its text shows.
    protected override Task OnParametersSetAsync()
    {
        if (MinSearchLength != 0 || SelectedValue is null || EqualityComparer<TValue>.Default.Equals(SelectedValue, _readFor) || SelectedItems.Any())
        {
            return Task.CompletedTask;
        }

        _readFor = SelectedValue;
        return SearchAsync("");
    }

    private Task OnFocusAsync()
    {
        _open = true;
        return MinSearchLength == 0 ? SearchAsync(_search ?? "") : Task.CompletedTask;
    }

    private Task OnInputAsync(ChangeEventArgs e)
    {
        _open = true;
        _search = e.Value?.ToString() ?? "";
        return _search.Length >= MinSearchLength ? SearchAsync(_search) : Task.CompletedTask;
    }

    private async Task SearchAsync(string text)
    {
        _cts?.Cancel();
        _cts = new CancellationTokenSource();
        await ReadData.InvokeAsync(new AutocompleteReadDataEventArgs(text, _cts.Token)).ConfigureAwait(false);
    }

    // An emptied box clears the selection.
    private Task OnChangeAsync(ChangeEventArgs e) =>
        string.IsNullOrEmpty(e.Value?.ToString()) && SelectedValue is not null ? SelectAsync(default!) : Task.CompletedTask;

    private void OnBlur()
    {
        _open = false;
        if (!FreeTyping)
        {
            _search = null;
        }
    }

    private Task SelectAsync(TValue value)
    {
        _open = false;
        _search = null;
        SelectedValue = value;
        return SelectedValueChanged.InvokeAsync(value);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dropdown");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "text");
        builder.AddAttribute(4, "class", "form-control");
        builder.AddAttribute(5, "placeholder", Placeholder);
        builder.AddAttribute(6, "value", _search ?? SelectedText);
        builder.AddAttribute(7, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocusAsync));
        builder.AddAttribute(8, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInputAsync));
        builder.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.AddAttribute(10, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
        builder.CloseElement();
        if (_open && Data?.Any() == true)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "dropdown-menu show");
            builder.AddAttribute(13, "style", "top: 100%; left: 0");
            // Keeps the focus in the box while an item is clicked, so the blur does not close the list first.
            builder.AddEventPreventDefaultAttribute(14, "onmousedown", true);
            foreach (var item in Data)
            {
                builder.OpenElement(15, "button");
                builder.AddAttribute(16, "type", "button");
                builder.AddAttribute(17, "class", "dropdown-item");
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(ValueField!(item))));
                builder.AddContent(19, TextField!(item));
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    public void Dispose() => _cts?.Cancel();
}
