// Stand-in for Blazorise's TextInput, NumericInput, DateInput, Select and SelectItem: inputs that raise ValueChanged with a typed value on change.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazorise;

// Value, ValueChanged and the link to an enclosing Validation.
public abstract class BaseInput<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; } = default!;
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [CascadingParameter] protected Validation? Validation { get; set; }

    protected bool Failed => Validation?.Status == ValidationStatus.Error;

    // The Validation always knows the current value, so ValidateAll checks untouched inputs too.
    protected override void OnParametersSet() => Validation?.SetValue(Value);

    protected virtual TValue Parse(string? text) => Css.Parse<TValue>(text);

    protected virtual string Format(TValue value) => Css.Text(value);

    protected async Task OnChangeAsync(ChangeEventArgs e)
    {
        var value = Parse(e.Value?.ToString());
        Value = value;
        await ValueChanged.InvokeAsync(value).ConfigureAwait(false);
        if (Validation is not null)
        {
            await Validation.ValidateAsync(value).ConfigureAwait(false);
        }
    }

    // An <input> with the shared attributes at sequence numbers 0 to 9.
    protected void OpenInput(RenderTreeBuilder builder, string type, EventCallback<KeyboardEventArgs> keyUp)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", type);
        builder.AddAttribute(2, "class", Failed ? "form-control is-invalid" : "form-control");
        builder.AddAttribute(3, "value", Format(Value));
        builder.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        if (keyUp.HasDelegate)
        {
            builder.AddAttribute(5, "onkeyup", keyUp);
        }
    }

    // The Feedback shows only while the input's Validation has failed.
    protected void AddFeedback(RenderTreeBuilder builder, RenderFragment? feedback)
    {
        if (Failed)
        {
            builder.AddContent(20, feedback);
        }
    }
}

public class TextInput : BaseInput<string?>
{
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public bool Autofocus { get; set; }
    [Parameter] public EventCallback<KeyboardEventArgs> KeyUp { get; set; }
    [Parameter] public RenderFragment? Feedback { get; set; }

    protected override string? Parse(string? text) => text;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        OpenInput(builder, "text", KeyUp);
        builder.AddAttribute(10, "placeholder", Placeholder);
        builder.AddAttribute(11, "autofocus", Autofocus);
        builder.CloseElement();
        AddFeedback(builder, Feedback);
    }
}

public class NumericInput<TValue> : BaseInput<TValue>
{
    [Parameter] public EventCallback<KeyboardEventArgs> KeyUp { get; set; }
    [Parameter] public RenderFragment? Feedback { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        OpenInput(builder, "number", KeyUp);
        builder.AddAttribute(10, "step", "any");
        builder.CloseElement();
        AddFeedback(builder, Feedback);
    }
}

public class DateInput<TValue> : BaseInput<TValue>
{
    [Parameter] public string? Placeholder { get; set; }

    // The browser's date input speaks yyyy-MM-dd.
    protected override string Format(TValue value) => value is DateTime date ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        OpenInput(builder, "date", default);
        builder.AddAttribute(10, "placeholder", Placeholder);
        builder.CloseElement();
    }
}

// The chosen option's text is turned back into TValue; the empty text is null.
public class Select<TValue> : BaseInput<TValue>
{
    /// <summary>
    /// This stub takes one value only, while Blazorise's Select can also pick several through
    /// Multiple and SelectedValues.
    /// </summary>
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "select");
        builder.AddAttribute(1, "class", Failed ? "form-select is-invalid" : "form-select");
        builder.AddAttribute(2, "value", Format(Value));
        builder.AddAttribute(3, "disabled", Disabled);
        builder.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.AddContent(5, ChildContent);
        builder.CloseElement();
    }
}

public class SelectItem<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; } = default!;
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "option");
        builder.AddAttribute(1, "value", Css.Text(Value));
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
