/*
 * Edits one dynamic entity record in a Blazorise modal that is built in code. ShowAsync must run
 * first: it stores the entity name and id, loads the record's values into EntityModel as strings,
 * prepares an empty lookup list for each foreign-key field, hides fields tied to parent entities
 * or foreign-key filters, and then opens the modal. The body renderer edits EntityModel in place
 * and calls OnForeignKeySearchAsync to fill ForeignItems. SaveAsync validates the form, sends
 * EntityModel under the stored id, closes the modal, notifies the user and raises OnEntityUpdated.
 * When ForeignAccessContext is set, every service call carries a copy of its source entity and
 * property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazorise;
using Localization.Resources.AbpUi;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Volo.Abp.BlazoriseUI.Components;
using Volo.Abp.LowCode.Blazor.LowCode;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.Components;

public class DynamicEditModal : LowCodeComponentBase
{
    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public List<DynamicEntityUiFormPropertyDefinition> Fields { get; set; } = new();

    [Parameter]
    public EventCallback OnEntityUpdated { get; set; }

    /// <summary>
    /// Keys are compared case-insensitively with each foreign key's EntityName; the Guid values are
    /// not read in this class.
    /// </summary>
    [Parameter]
    public Dictionary<string, Guid> ParentEntities { get; set; } = new();

    [Parameter]
    public ForeignAccessActionInfo? ForeignAccessContext { get; set; }

    /// <summary>
    /// Only the keys are used, matched case-sensitively against field names.
    /// </summary>
    [Parameter]
    public Dictionary<string, Guid> ForeignKeyFilters { get; set; } = new();

    [Inject]
    protected IDynamicEntityAppService DynamicEntityAppService { get; set; } = default!;

    [Inject]
    private IStringLocalizer<AbpUiResource> UiLocalizer { get; set; } = default!;

    protected Modal? ModalRef { get; set; }
    /// <summary>
    /// Shared with the form renderer, which edits it in place; the same dictionary is sent as
    /// Properties on save and replaced on each ShowAsync.
    /// </summary>
    protected Dictionary<string, string?> EntityModel { get; set; } = new();
    /// <summary>
    /// Keyed by field name; each list holds the lookup options shown for that foreign-key field.
    /// </summary>
    protected Dictionary<string, List<NameValue>> ForeignItems { get; set; } = new();

    /// <summary>
    /// Set by ShowAsync and read by SaveAsync and OnForeignKeySearchAsync, so those only work after
    /// a ShowAsync call.
    /// </summary>
    private string? _entityName;
    private Guid _entityId;

    protected DynamicEntityFormRenderer? DynamicEntityFormRendererRef { get; set; }

    public async Task ShowAsync(string entityName, Guid entityId)
    {
        try
        {
            _entityName = entityName;
            _entityId = entityId;

            ForeignAccessContextDto? foreignAccessContext = null;
            if (ForeignAccessContext != null)
            {
                foreignAccessContext = new ForeignAccessContextDto
                {
                    SourceEntityName = ForeignAccessContext.SourceEntityName,
                    SourcePropertyName = ForeignAccessContext.SourcePropertyName
                };
            }

            var entity = await DynamicEntityAppService.GetAsync(entityName, entityId, foreignAccessContext).ConfigureAwait(false);
            // Each value is stringified with ToString; a null value stays null.
            EntityModel = entity.ToDictionary(x => x.Key, x => x.Value?.ToString());

            // Initialize ForeignItems
            ForeignItems = Fields.Where(x => x.ForeignKey != null).ToDictionary(x => x.Name, _ => new List<NameValue>());

            if (ParentEntities != null && ParentEntities.Count > 0)
            {
                // This sets IsHidden on the caller's field objects, and this class never sets it
                // back to false, so a field stays hidden on later ShowAsync calls that reuse the
                // same list.
                foreach (var field in Fields.Where(f => f.ForeignKey != null))
                {
                    foreach (var parent in ParentEntities)
                    {
                        if (field.ForeignKey!.EntityName.Equals(parent.Key, StringComparison.OrdinalIgnoreCase))
                        {
                            // Hide dependent fields in the dialog
                            field.IsHidden = true;
                            // One matching parent is enough, so the inner loop stops at the first
                            // match.
                            break;
                        }
                    }
                }
            }

            // Hide fields that are filtered by ForeignKeyFilters
            if (ForeignKeyFilters is { Count: > 0 })
            {
                foreach (var fkFilter in ForeignKeyFilters)
                {
                    // A filter key that matches no field name is ignored.
                    var field = Fields.FirstOrDefault(x => x.Name == fkFilter.Key);
                    if (field != null)
                    {
                        field.IsHidden = true;
                    }
                }
            }

            // The modal opens only after the model and field flags are ready, so the lazily
            // rendered body sees the loaded values.
            await ModalRef!.Show().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex).ConfigureAwait(false);
        }
    }

    protected async Task CloseAsync()
    {
        await ModalRef!.Hide().ConfigureAwait(false);
    }

    protected virtual Task ClosingModal(ModalClosingEventArgs eventArgs)
    {
        // Only a close caused by lost focus, such as a click outside the dialog, is cancelled; the
        // close button and Cancel still close it.
        eventArgs.Cancel = eventArgs.CloseReason == CloseReason.FocusLostClosing;

        return Task.CompletedTask;
    }

    protected async Task SaveAsync()
    {
        // If the form renderer or its validations have not been captured yet, validation is
        // skipped and the save goes ahead.
        if (DynamicEntityFormRendererRef?.ValidationsRef != null && !await DynamicEntityFormRendererRef.ValidationsRef.ValidateAll())
        {
            return;
        }

        try
        {
            var input = new DynamicEntityUpdateInput
            {
                EntityId = _entityId,
                Properties = EntityModel
            };

            if (ForeignAccessContext != null)
            {
                input.ForeignAccessContext = new ForeignAccessContextDto
                {
                    SourceEntityName = ForeignAccessContext.SourceEntityName,
                    SourcePropertyName = ForeignAccessContext.SourcePropertyName
                };
            }

            // The modal closes only after a successful update; if UpdateAsync throws, the dialog
            // stays open with the user's edits.
            await DynamicEntityAppService.UpdateAsync(_entityName!, input);
            await ModalRef!.Hide();
            await Notify.Success(UiLocalizer["SavedSuccessfully"]!);
            await OnEntityUpdated.InvokeAsync();
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The tuple comes from the renderer's OnForeignKeySearch callback: the property being searched
    /// and the typed filter, which may be null.
    /// </summary>
    protected async Task OnForeignKeySearchAsync((string PropertyName, string? Filter) search)
    {
        try
        {
            var field = Fields.FirstOrDefault(x => x.Name == search.PropertyName);
            // An unknown property name or a field without a foreign key returns without changing
            // ForeignItems.
            if (field?.ForeignKey == null)
            {
                return;
            }

            ForeignAccessContextDto? foreignAccessContext = null;
            if (ForeignAccessContext != null)
            {
                foreignAccessContext = new ForeignAccessContextDto
                {
                    SourceEntityName = ForeignAccessContext.SourceEntityName,
                    SourcePropertyName = ForeignAccessContext.SourcePropertyName
                };
            }

            // At most 10 lookup items are requested per search.
            var items = await DynamicEntityAppService.GetForeignKeyLookupItemsAsync(_entityName!, search.PropertyName, search.Filter, 10, foreignAccessContext).ConfigureAwait(false);

            // Add current selection if not in list
            if (EntityModel.TryGetValue(search.PropertyName, out var selectedValue) && selectedValue != null &&
                EntityModel.TryGetValue(search.PropertyName + "__Display", out var selectedDisplay) && selectedDisplay != null &&
                items.All(x => x.Value != selectedValue))
            {
                // This keeps the current choice visible. For example, with CustomerId "abc" and
                // CustomerId__Display "Item A", if "abc" is not among the 10 results it is added
                // first, giving 11 items.
                items.Insert(0, new NameValue { Name = selectedDisplay, Value = selectedValue });
            }

            // The list for this property is replaced, not merged, on each search.
            ForeignItems[search.PropertyName] = items;
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex).ConfigureAwait(false);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Modal>(0);
        builder.AddComponentParameter(1, "Closing", new Func<ModalClosingEventArgs, Task>(ClosingModal));
        // LazyReload makes Blazorise render the body only while the modal is shown and rebuild it
        // each time it opens.
        builder.AddComponentParameter(2, "RenderMode", ModalRenderMode.LazyReload);
        builder.AddComponentParameter(3, "Centered", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(modal =>
        {
            modal.OpenComponent<ModalContent>(5);
            modal.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Form>(7);
                content.AddAttribute(8, "ChildContent", (RenderFragment)(form =>
                {
                    form.OpenComponent<ModalHeader>(9);
                    form.AddAttribute(10, "ChildContent", (RenderFragment)BuildHeader);
                    form.CloseComponent();

                    form.OpenComponent<ModalBody>(11);
                    form.AddAttribute(12, "ChildContent", (RenderFragment)BuildBody);
                    form.CloseComponent();

                    form.OpenComponent<ModalFooter>(13);
                    form.AddAttribute(14, "ChildContent", (RenderFragment)BuildFooter);
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            modal.CloseComponent();
        }));
        // ModalRef is set only once this tree has rendered, so ShowAsync, CloseAsync and SaveAsync
        // depend on the component having rendered first.
        builder.AddComponentReferenceCapture(15, reference => ModalRef = (Modal)reference);
        builder.CloseComponent();
    }

    private void BuildHeader(RenderTreeBuilder header)
    {
        header.OpenComponent<ModalTitle>(0);
        header.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            // The title is the Title parameter followed by " - " and the localized "Edit".
            title.AddContent(2, Title);
            title.AddContent(3, " - ");
            title.AddContent(4, L["Edit"].Value);
        }));
        header.CloseComponent();

        header.OpenComponent<CloseButton>(5);
        // The header close button and the footer Cancel button both go through CloseAsync, so
        // neither one saves.
        header.AddComponentParameter(6, "Clicked", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
        header.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder body)
    {
        body.OpenComponent<DynamicEntityFormRenderer>(0);
        body.AddComponentParameter(1, "Fields", Fields);
        body.AddComponentParameter(2, "EntityModel", EntityModel);
        body.AddComponentParameter(3, "ForeignItems", ForeignItems);
        body.AddComponentParameter(4, "OnForeignKeySearch", EventCallback.Factory.Create<(string PropertyName, string? Filter)>(this, OnForeignKeySearchAsync));
        // The renderer reference is captured so that SaveAsync can reach its ValidationsRef.
        body.AddComponentReferenceCapture(5, reference => DynamicEntityFormRendererRef = (DynamicEntityFormRenderer)reference);
        body.CloseComponent();
    }

    private void BuildFooter(RenderTreeBuilder footer)
    {
        footer.OpenComponent<Button>(0);
        footer.AddComponentParameter(1, "Color", Color.Secondary);
        footer.AddComponentParameter(2, "Outline", true);
        footer.AddComponentParameter(3, "Clicked", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
        footer.AddAttribute(4, "ChildContent", (RenderFragment)(cancel => cancel.AddContent(5, L["Cancel"].Value)));
        footer.CloseComponent();

        footer.OpenComponent<SubmitButton>(6);
        // Save sits inside the Form and runs SaveAsync, which validates before it calls the
        // service.
        footer.AddComponentParameter(7, "Clicked", EventCallback.Factory.Create(this, SaveAsync));
        footer.AddAttribute(8, "ChildContent", (RenderFragment)(save => save.AddContent(9, L["Save"].Value)));
        footer.CloseComponent();
    }
}
