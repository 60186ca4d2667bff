// Stand-in for Blazorise's Modal and its parts: a Bootstrap dialog shown and hidden by Show()/Hide(), closed by Escape, a backdrop click or a close button.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazorise;

// A Closing handler sets Cancel to keep the dialog open.
public class ModalClosingEventArgs(CloseReason closeReason) : EventArgs
{
    public CloseReason CloseReason { get; } = closeReason;
    public bool Cancel { get; set; }
}

public class Modal : ComponentBase
{
    private bool _visible;
    private bool _focus;
    private ElementReference _element;

    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public Func<ModalClosingEventArgs, Task>? Closing { get; set; }
    [Parameter] public ModalRenderMode RenderMode { get; set; }
    [Parameter] public bool Centered { get; set; }
    [Parameter] public ModalSize Size { get; set; }
    [Parameter] public bool Scrollable { get; set; }

    public Task Show() => InvokeAsync(() =>
    {
        _visible = true;
        _focus = true;
        StateHasChanged();
    });

    public Task Hide() => InvokeAsync(() => CloseAsync(CloseReason.UserClosing));

    private async Task CloseAsync(CloseReason reason)
    {
        if (!_visible)
        {
            return;
        }

        var args = new ModalClosingEventArgs(reason);
        if (Closing is not null)
        {
            await Closing(args).ConfigureAwait(false);
        }

        if (!args.Cancel)
        {
            await InvokeAsync(() =>
            {
                _visible = false;
                StateHasChanged();
            }).ConfigureAwait(false);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // LazyReload renders the content only while open, so each opening builds it anew.
        if (!_visible && RenderMode == ModalRenderMode.LazyReload)
        {
            return;
        }

        // The outer element stands for the backdrop: a click there (not in the dialog) closes.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", _visible ? "modal fade show" : "modal fade");
        builder.AddAttribute(2, "style", _visible ? "display: block" : "display: none");
        builder.AddAttribute(3, "tabindex", "-1");
        builder.AddAttribute(4, "role", "dialog");
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CloseAsync(CloseReason.FocusLostClosing)));
        builder.AddAttribute(6, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => e.Key == "Escape" ? CloseAsync(CloseReason.EscapeClosing) : Task.CompletedTask));
        // Keys and clicks stop here, so an enclosing modal does not close with a nested one.
        builder.AddEventStopPropagationAttribute(7, "onkeydown", true);
        builder.AddElementReferenceCapture(8, element => _element = element);
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", Css.Join("modal-dialog",
            Centered ? "modal-dialog-centered" : null,
            Scrollable ? "modal-dialog-scrollable" : null,
            Size == ModalSize.ExtraLarge ? "modal-xl" : null));
        builder.AddEventStopPropagationAttribute(11, "onclick", true);
        builder.OpenComponent<CascadingValue<Modal>>(12);
        builder.AddComponentParameter(13, "Value", this);
        builder.AddComponentParameter(14, "IsFixed", true);
        builder.AddComponentParameter(15, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        if (_visible)
        {
            builder.AddMarkupContent(16, "<div class=\"modal-backdrop fade show\"></div>");
        }
    }

    // Focus goes into the dialog on opening, so Escape reaches it.
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_focus && _visible)
        {
            _focus = false;
            await _element.FocusAsync().ConfigureAwait(false);
        }
    }
}

public class ModalContent : BaseElement
{
    [Parameter] public string? Class { get; set; }

    protected override string CssClass => Css.Join("modal-content", Class);
}

public class ModalHeader : BaseElement
{
    protected override string CssClass => "modal-header";
}

public class ModalTitle : BaseElement
{
    protected override string Tag => "h5";

    protected override string CssClass => "modal-title";
}

public class ModalBody : BaseElement
{
    [Parameter] public FluentSpacing? Padding { get; set; }
    [Parameter] public string? Style { get; set; }

    protected override string CssClass => Css.Join("modal-body", Padding?.ToString());

    protected override string? InlineStyle => Style;
}

public class ModalFooter : BaseElement
{
    protected override string CssClass => "modal-footer";
}

// With no Clicked handler it hides the modal it sits in.
public class CloseButton : ComponentBase
{
    [Parameter] public EventCallback<MouseEventArgs> Clicked { get; set; }
    [CascadingParameter] private Modal? Modal { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "btn-close");
        builder.AddAttribute(3, "aria-label", "Close");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickAsync));
        // Bootstrap draws the cross; without its CSS the sign shows.
        builder.AddMarkupContent(5, "<span class=\"visually-hidden\">×</span>");
        builder.CloseElement();
    }

    private Task OnClickAsync(MouseEventArgs e) => Clicked.HasDelegate ? Clicked.InvokeAsync(e) : Modal?.Hide() ?? Task.CompletedTask;
}
