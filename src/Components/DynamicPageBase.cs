/*
 * Base for a Blazor page that lists and manages records of a runtime-defined entity named by
 * EntityName. OnInitializedAsync loads the page model, derives permissions from it, loads
 * foreign-key view fields and fetches the first page of records. GetDynamicRecordsAsync builds one
 * list request from paging, sorting, user filters, parent-entity links and foreign-key filters,
 * then stores the returned items as ExpandoObjects. The Open*Modal methods pass this page's
 * context on to the modal components the page renders, including nested pages for child or
 * referencing entities.
 */
using System;
using System.Dynamic;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.UI;
using Volo.Abp.LowCode.Blazor;
using Volo.Abp.LowCode.Blazor.Helpers;
using Volo.Abp.LowCode.Blazor.LowCode;
using Volo.Abp.LowCode.UI;
using DynamicEntityExtensions;

namespace Volo.Abp.LowCode.Blazor.Components;

public abstract class DynamicPageBase : LowCodeComponentBase, IDisposable
{
    /// <summary>
    /// Identifies the entity; the page model, permissions, foreign-key fields and list query are
    /// all looked up by this name.
    /// </summary>
    [Parameter]
    public string EntityName { get; set; } = default!;

    /// <summary>
    /// Maps parent entity names to ids; each entry becomes a filter on that parent's foreign-key
    /// column, so only the parent's children are listed.
    /// </summary>
    [Parameter]
    public Dictionary<string, Guid> ParentEntities { get; set; } = new();

    [Parameter]
    public ForeignAccessActionInfo? ForeignAccessContext { get; set; }

    /// <summary>
    /// Filters keyed by the property name itself, as set by OpenForeignAccessModalAsync, unlike
    /// ParentEntities whose keys are converted through GetForeignKeyName.
    /// </summary>
    [Parameter]
    public Dictionary<string, Guid> ForeignKeyFilters { get; set; } = new();


    public DynamicBlazorPageModel PageModel { get; set; } = new();

    public List<ExpandoObject> DynamicRecords { get; set; } = new();

    /// <summary>
    /// Kept between calls so that filters set by searching persist while the page or sort order
    /// changes.
    /// </summary>
    protected DynamicEntityListRequestDto GetListInput = new DynamicEntityListRequestDto();

    private readonly int _defaultPageSize = LimitedResultRequestDto.DefaultMaxResultCount;

    protected int? TotalCount;
    protected int CurrentPage = 1;
    protected List<DynamicEntityListSortingItemDto> CurrentSorting = new();

    protected DynamicCreateModal? CreateModalRef { get; set; }
    protected DynamicEditModal? EditModalRef { get; set; }
    protected DynamicViewModal? ViewModalRef { get; set; }
    protected DynamicModal? DynamicModalRef { get; set; }

    protected virtual int PageSize => _defaultPageSize;

    [Inject]
    protected DynamicPageManager DynamicPageManager { get; set; } = default!;

    [Inject]
    protected IDynamicEntityAppService DynamicEntityAppService { get; set; } = default!;

    public bool HasCreatePermission { get; set; }
    public bool HasUpdatePermission { get; set; }
    public bool HasDeletePermission { get; set; }
    public Dictionary<string, List<DynamicEntityUiFormPropertyDefinition>> ForeignKeyViewFormFields { get; set; } = new();

    public Dictionary<string, List<NameValue>> ForeignKeyFilterItems { get; set; } = new();


    /// <summary>
    /// Copies the page model's permissions, then forces all three off when the page was opened with
    /// read-only foreign access. Any exception goes to HandleErrorAsync instead of propagating.
    /// </summary>
    protected virtual async Task SetPermissionsAsync()
    {
        try
        {
            HasCreatePermission = PageModel.Permissions.HasCreatePermission;
            HasUpdatePermission = PageModel.Permissions.HasUpdatePermission;
            HasDeletePermission = PageModel.Permissions.HasDeletePermission;

            if (ForeignAccessContext?.Access == ForeignAccess.ReadOnly)
            {
                HasCreatePermission = false;
                HasUpdatePermission = false;
                HasDeletePermission = false;
            }
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex).ConfigureAwait(false);
        }
    }

    protected virtual async Task GetDynamicRecordsAsync()
    {
        try
        {
            // Converts the 1-based page into an offset; with PageSize 10, page 3 skips 20 records
            // and takes the next 10.
            GetListInput.SkipCount = (CurrentPage - 1) * PageSize;
            GetListInput.MaxResultCount = PageSize;
            GetListInput.Sortings = CurrentSorting;

            // Parent and foreign-key filters are appended to whatever GetListInput.Filters already
            // holds; SearchEntitiesAsync and ApplyFiltersAsync replace that list with the
            // validated user filters before calling this method.
            foreach (var parentEntity in ParentEntities)
            {
                GetListInput.Filters.Add(new DynamicEntityListFilterDto { Name = ExpandoObjectExtensions.GetForeignKeyName(parentEntity.Key), Value = parentEntity.Value.ToString() });
            }

            foreach (var fkFilter in ForeignKeyFilters)
            {
                GetListInput.Filters.Add(new DynamicEntityListFilterDto { Name = fkFilter.Key, Value = fkFilter.Value.ToString() });
            }

            if (ForeignAccessContext != null)
            {
                GetListInput.ForeignAccessContext = new ForeignAccessContextDto
                {
                    SourceEntityName = ForeignAccessContext.SourceEntityName,
                    SourcePropertyName = ForeignAccessContext.SourcePropertyName
                };
            }

            var result = await DynamicEntityAppService.GetListAsync(EntityName, GetListInput).ConfigureAwait(false);

            DynamicRecords = ExpandoObjectExtensions.ToExpandoObjects(result.Items);
            // The service's total is narrowed to int for the pager.
            TotalCount = (int)result.TotalCount;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns to page 1, because the new filter set can leave fewer pages than the current page
    /// number.
    /// </summary>
    protected virtual async Task SearchEntitiesAsync()
    {
        CurrentPage = 1;
        GetListInput.Filters = DynamicFilterValidator.GetValidFilters(PageModel.Filters);
        await GetDynamicRecordsAsync().ConfigureAwait(false);
        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
    }

    protected virtual async Task ApplyFiltersAsync()
    {
        CurrentPage = 1;
        GetListInput.Filters = DynamicFilterValidator.GetValidFilters(PageModel.Filters);
        await GetDynamicRecordsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Fills the dropdown for a foreign-key filter as the user types. Non-foreign-key filters are
    /// ignored, and at most 10 matches are requested and stored under the property name.
    /// </summary>
    protected virtual async Task OnForeignKeyFilterSearchAsync((string PropertyName, string Filter) search)
    {
        try
        {
            var filterDef = PageModel.Filters.FirstOrDefault(f => f.Name == search.PropertyName);
            if (filterDef?.ForeignKey == null)
            {
                return;
            }

            var items = await DynamicEntityAppService.GetForeignKeyLookupItemsAsync(
                EntityName, search.PropertyName, search.Filter, 10, null).ConfigureAwait(false);

            ForeignKeyFilterItems[search.PropertyName] = items;
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The modal references are bound when the page renders, so these methods must not run before
    /// the first render.
    /// </summary>
    protected virtual async Task OpenDynamicCreateModalAsync()
    {
        CreateModalRef!.ForeignAccessContext = ForeignAccessContext;
        await CreateModalRef!.ShowAsync().ConfigureAwait(false);
    }

    protected virtual async Task OpenDynamicEditModalAsync(Guid id)
    {
        EditModalRef!.ForeignAccessContext = ForeignAccessContext;
        await EditModalRef!.ShowAsync(EntityName, id).ConfigureAwait(false);
    }

    protected virtual async Task OpenDynamicViewModalAsync(ExpandoObject record)
    {
        // Copies the record's members into a dictionary that the view modal reads by field name.
        var dictionaryRecord = new Dictionary<string, object?>(record);
        await ViewModalRef!.ShowAsync(PageModel.Title, dictionaryRecord, PageModel.ViewForm!.Fields).ConfigureAwait(false);
    }

    protected virtual async Task OpenForeignKeyViewModalAsync((ExpandoObject record, string propertyName) args)
    {
        IDictionary<string, object?> propDictionary = args.record;
        // A foreign-key property such as "CustomerId" becomes "Customer", the key under which the
        // record holds the related value; a missing or null value shows nothing.
        var propertyName = args.propertyName.RemovePostFix("Id");

        if (!propDictionary.TryGetValue(propertyName, out var value) || value == null)
        {
            return;
        }

        // Use the view form's ForeignKey.EntityName to determine the actual target entity.
        // Falls back to the property-name-derived entity name when not available.
        var propertyDef = PageModel.ViewForm?.Fields?
            .FirstOrDefault(f => f.Name == args.propertyName);
        // Takes the target entity from the view field's foreign-key definition, matched by the
        // original property name, and falls back to the stripped name when that is absent.
        var targetEntityName = propertyDef?.ForeignKey?.EntityName
            ?? propertyName;

        await ViewModalRef!.ShowForeignKeyAsync(targetEntityName, value).ConfigureAwait(false);
    }

    protected virtual async Task OpenChildEntityModalAsync((string EntityName, Guid Id) args)
    {
        if (DynamicModalRef != null)
        {
            DynamicModalRef.EntityName = args.EntityName;

            // Copies the parent map so the nested modal gets its own dictionary, then adds this
            // entity and the chosen id; the child list is then filtered by every ancestor.
            var parentEntities = new Dictionary<string, Guid>(ParentEntities ?? new Dictionary<string, Guid>());
            parentEntities[EntityName] = args.Id;
            DynamicModalRef.ParentEntities = parentEntities;

            DynamicModalRef.ForeignAccessContext = ForeignAccessContext;
            await DynamicModalRef.ShowAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Opens the entity that references this one, filtered to records whose source property equals
    /// ParentId, and passes the access info on so a read-only grant removes create, update and
    /// delete there.
    /// </summary>
    protected virtual async Task OpenForeignAccessModalAsync((ForeignAccessActionInfo Info, Guid ParentId) args)
    {
        if (DynamicModalRef != null)
        {
            DynamicModalRef.EntityName = args.Info.SourceEntityName;
            DynamicModalRef.ForeignAccessContext = args.Info;
            DynamicModalRef.ForeignKeyFilters = new Dictionary<string, Guid>
            {
                { args.Info.SourcePropertyName, args.ParentId }
            };
            await DynamicModalRef.ShowAsync().ConfigureAwait(false);
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // The page model must load first, because the permissions and filters used by the later
        // steps are read from it.
        PageModel = await DynamicPageManager.GetAsync(EntityName).ConfigureAwait(false);
        await SetPermissionsAsync().ConfigureAwait(false);
        ForeignKeyViewFormFields = await DynamicPageManager.GetForeignKeyViewFormFieldsAsync(EntityName).ConfigureAwait(false);
        await GetDynamicRecordsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Nothing to release here; derived pages can override it to clean up their own resources.
    /// </summary>
    public virtual void Dispose()
    {
    }
}
