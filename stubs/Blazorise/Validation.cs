// Stand-in for Blazorise's Validations, Validation, ValidationError and ValidatorEventArgs: validators run on change and on ValidateAll.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise;

public enum ValidationStatus { None, Success, Error }

public class ValidatorEventArgs(object? value) : EventArgs
{
    public object? Value { get; } = value;
    public ValidationStatus Status { get; set; }
    public string? ErrorText { get; set; }
    public IEnumerable<string>? MemberNames { get; set; }
}

public class Validations : ComponentBase
{
    private readonly List<Validation> _validations = new();

    /// <summary>
    /// This stub has no Mode parameter, so every change validates at once, while Blazorise's
    /// Validations can also be set to Manual, which validates only on ValidateAll.
    /// </summary>
    [Parameter] public bool ValidateOnLoad { get; set; } = true;
    [Parameter] public RenderFragment? ChildContent { get; set; }

    internal void Add(Validation validation) => _validations.Add(validation);

    internal void Remove(Validation validation) => _validations.Remove(validation);

    // Runs every Validation inside, not stopping at the first failure.
    public async Task<bool> ValidateAll()
    {
        var passed = true;
        await InvokeAsync(() =>
        {
            foreach (var validation in _validations.ToList())
            {
                passed &= validation.Validate();
            }
        }).ConfigureAwait(false);
        return passed;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<Validations>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();
    }
}

public class Validation : ComponentBase, IDisposable
{
    private object? _value;
    private bool _hasValue;

    [Parameter] public Action<ValidatorEventArgs>? Validator { get; set; }
    [Parameter] public Func<string, IEnumerable<string>?, string>? MessageLocalizer { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [CascadingParameter] private Validations? Validations { get; set; }

    public ValidationStatus Status { get; private set; }

    public string? ErrorText { get; private set; }

    protected override void OnInitialized() => Validations?.Add(this);

    // Called by the input inside at each render; the first value is validated only with ValidateOnLoad.
    internal void SetValue(object? value)
    {
        _value = value;
        if (!_hasValue)
        {
            _hasValue = true;
            if (Validations?.ValidateOnLoad == true)
            {
                Run();
            }
        }
    }

    internal Task ValidateAsync(object? value) => InvokeAsync(() =>
    {
        _value = value;
        Validate();
    });

    internal bool Validate()
    {
        var passed = Run();
        StateHasChanged();
        return passed;
    }

    private bool Run()
    {
        var args = new ValidatorEventArgs(_value);
        Validator?.Invoke(args);
        Status = args.Status;
        ErrorText = args.ErrorText;
        return Status != ValidationStatus.Error;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Not fixed: the input and its ValidationError re-render when the status changes.
        builder.OpenComponent<CascadingValue<Validation>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "ChildContent", ChildContent);
        builder.CloseComponent();
    }

    public void Dispose() => Validations?.Remove(this);
}

// The error text of the enclosing Validation, through its MessageLocalizer where set.
public class ValidationError : ComponentBase
{
    [CascadingParameter] private Validation? Validation { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Validation is not { Status: ValidationStatus.Error, ErrorText: { } text })
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "invalid-feedback d-block");
        builder.AddContent(2, Validation.MessageLocalizer is { } localize ? localize(text, null) : text);
        builder.CloseElement();
    }
}
