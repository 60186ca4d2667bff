/*
 * A Blazorise modal that collects values for a new dynamic entity and sends them to the app
 * service. ShowAsync must run first. It rebuilds EntityModel from Fields and pre-fills and hides
 * the foreign-key fields matched by ParentEntities or ForeignKeyFilters. The form renderer edits
 * EntityModel and raises foreign-key searches, which refill ForeignItems for each property.
 * SaveAsync validates, posts EntityModel with an optional foreign-access context, closes the
 * modal, notifies and invokes OnEntityCreated, and every failure goes to HandleErrorAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazorise;
using Localization.Resources.AbpUi;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Volo.Abp;
using Volo.Abp.AspNetCore.Components.Notifications;
using Volo.Abp.BlazoriseUI.Components;
using Volo.Abp.LowCode.Blazor.LowCode;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.Components;

public partial class DynamicCreateModal : LowCodeComponentBase
{
	[Inject]
	private IStringLocalizer<AbpUiResource> UiLocalizer { get; set; } = null!;
    
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string EntityName { get; set; } = string.Empty;
    [Parameter] public List<DynamicEntityUiFormPropertyDefinition> Fields { get; set; } = new();
    [Parameter] public EventCallback OnEntityCreated { get; set; }
    [Parameter] public Dictionary<string, Guid> ParentEntities { get; set; } = new();
    [Parameter] public ForeignAccessActionInfo? ForeignAccessContext { get; set; }
    [Parameter] public Dictionary<string, Guid> ForeignKeyFilters { get; set; } = new();

    [Inject] protected IDynamicEntityAppService DynamicEntityAppService { get; set; } = null!;

    protected Modal ModalRef { get; set; } = null!;
    protected Dictionary<string, string> EntityModel { get; set; } = new();
    protected Dictionary<string, List<NameValue>> ForeignItems { get; set; } = new();
    protected DynamicEntityFormRenderer? DynamicEntityFormRendererRef { get; set; }

    public async Task ShowAsync()
    {
        try
        {
            // Keys are field names, so duplicate names in Fields make ToDictionary throw, which
            // lands in the catch. Required fields start with their type's default as a string and
            // optional fields start null.
            EntityModel = Fields.ToDictionary(
                f => f.Name,
                f => f.IsRequired ? f.Type.GetDefaultValue()?.ToString() : null
            );

            // Each foreign-key field starts with an empty lookup list until a search fills it.
            ForeignItems = Fields.Where(x => x.ForeignKey is not null).ToDictionary(x => x.Name, _ => new List<NameValue>());

            if (ParentEntities is { Count: > 0 })
            {
                foreach (var foreignProp in Fields.Where(x => x.ForeignKey is not null))
                {
                    foreach (var parentEntity in ParentEntities)
                    {
                        // The referenced entity name is compared ignoring case, and break keeps
                        // only the first matching parent. For example, parent "order" fills a
                        // field whose foreign key targets "Order" with the Guid's string.
                        if (foreignProp.ForeignKey!.EntityName.Equals(parentEntity.Key, StringComparison.OrdinalIgnoreCase))
                        {
                            EntityModel[foreignProp.Name] = parentEntity.Value.ToString();
                            // IsHidden is set on the shared definition objects, and nothing here
                            // resets it for later calls.
                            foreignProp.IsHidden = true;
                            break;
                        }
                    }
                }
            }

            if (ForeignKeyFilters is { Count: > 0 })
            {
                // This runs after parent matching, so a filter on the same field overwrites the
                // parent value. Keys must equal field names exactly, and unknown keys are skipped.
                foreach (var fkFilter in ForeignKeyFilters)
                {
                    var field = Fields.FirstOrDefault(x => x.Name == fkFilter.Key);
                    if (field is not null)
                    {
                        EntityModel[field.Name] = fkFilter.Value.ToString();
                        field.IsHidden = true;
                    }
                }
            }

            await ModalRef.Show();
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected async Task CloseAsync()
    {
        await ModalRef.Hide();
    }

    protected virtual Task ClosingModal(ModalClosingEventArgs eventArgs)
    {
        // Escape is blocked, and every other close reason proceeds.
        eventArgs.Cancel = eventArgs.CloseReason == CloseReason.EscapeClosing;
        
        return Task.CompletedTask;
    }

    protected async Task SaveAsync()
    {
        // A failed validation returns with the modal still open. Without a renderer reference,
        // validation is skipped entirely.
        if (DynamicEntityFormRendererRef?.ValidationsRef is not null && !await DynamicEntityFormRendererRef.ValidationsRef.ValidateAll())
        {
            return;
        }

        try
        {
            // EntityModel goes out as-is, including hidden pre-filled keys and any "__Display"
            // entries.
            var input = new DynamicEntityCreateInput
            {
                Properties = EntityModel
            };

            if (ForeignAccessContext is not null)
            {
                input.ForeignAccessContext = new ForeignAccessContextDto
                {
                    SourceEntityName = ForeignAccessContext.SourceEntityName,
                    SourcePropertyName = ForeignAccessContext.SourcePropertyName
                };
            }

            await DynamicEntityAppService.CreateAsync(EntityName, input);
            // The modal hides and the notification shows only after CreateAsync succeeds. An
            // exception leaves the modal open.
            await ModalRef.Hide();
            
            await Notify.Success(UiLocalizer["CreatedSuccessfully"]);
            await OnEntityCreated.InvokeAsync();
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }

    protected async Task OnForeignKeySearchAsync((string PropertyName, string SearchText) search)
    {
        try
        {
            // Searches on unknown or non-foreign-key properties are ignored.
            var field = Fields.FirstOrDefault(x => x.Name == search.PropertyName);
            if (field is null || field.ForeignKey is null)
            {
                return;
            }

            ForeignAccessContextDto? foreignAccessContext = null;
            if (ForeignAccessContext is not null)
            {
                foreignAccessContext = new ForeignAccessContextDto
                {
                    SourceEntityName = ForeignAccessContext.SourceEntityName,
                    SourcePropertyName = ForeignAccessContext.SourcePropertyName
                };
            }

            // The lookup is capped at 10 items for the search text.
            var entities = await DynamicEntityAppService.GetForeignKeyLookupItemsAsync(
                EntityName, 
                search.PropertyName, 
                search.SearchText, 
                10,
                foreignAccessContext
            );

            // This keeps the current selection listed. If the property has a value and a
            // "__Display" text but the results lack that value, the pair is put first. For
            // example, value "abc" shown as "Acme" stays selectable when a search returns only
            // other items.
            if (EntityModel.TryGetValue(search.PropertyName, out var currentRawValue) && currentRawValue is not null && EntityModel.TryGetValue(search.PropertyName + "__Display", out var currentDisplayValue) && currentDisplayValue is not null && entities.All(x => x.Value != currentRawValue))
            {
                entities.Insert(0, new NameValue
                {
                    Name = currentDisplayValue,
                    Value = currentRawValue
                });
            }

            ForeignItems[search.PropertyName] = entities;
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex);
        }
    }
}
