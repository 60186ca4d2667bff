/*
 * Renders a sortable, paged Blazorise DataGrid of ExpandoObject rows for one dynamic entity,
 * building its markup in code instead of a Razor template. Each parameter update turns PageColumns
 * into DisplayColumns, leaving out columns already fixed by a parent entity or a foreign-key
 * filter, and the grid renders only once those columns exist. When the grid asks for data, it
 * reports its sort order and page back through SortingsChanged and CurrentPageChanged and then
 * raises OnDataRequested, so the parent reloads Data. Row actions in a per-row dropdown raise
 * callbacks to the parent, except delete, which calls the dynamic entity service directly.
 * Foreign-key cells show a display value as a link, with a quick-look tooltip built from the
 * related record.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Blazorise;
using Blazorise.DataGrid;
using DynamicEntityExtensions;
using Localization.Resources.AbpUi;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Volo.Abp.AspNetCore.Components.Notifications;
using Volo.Abp.LowCode.Blazor.Helpers;
using Volo.Abp.LowCode.Blazor.LowCode;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.Components;

/// <summary>
/// The sequence numbers given to the render tree builders are literal constants, distinct across
/// the methods here, which Blazor's diffing matches between renders.
/// </summary>
public class DynamicPageDataGrid : LowCodeComponentBase
{
    /// <summary>
    /// Shared by both foreign-key link branches in BuildColumns, so tooltip links and plain links
    /// look the same.
    /// </summary>
    private const string ForeignKeyLinkStyle = "text-decoration: underline dashed; text-underline-offset: 3px; cursor: pointer;";

    [Parameter]
    public List<ExpandoObject> Data { get; set; } = new();

    [Parameter]
    public int? TotalItems { get; set; }

    [Parameter]
    public int PageSize { get; set; }

    /// <summary>
    /// Page number as the grid reports it in ReadData; it is passed back to the grid's Page
    /// parameter on each render.
    /// </summary>
    [Parameter]
    public int CurrentPage { get; set; }

    [Parameter]
    public EventCallback<int> CurrentPageChanged { get; set; }

    [Parameter]
    public List<DynamicEntityListSortingItemDto> Sortings { get; set; } = new();

    [Parameter]
    public EventCallback<List<DynamicEntityListSortingItemDto>> SortingsChanged { get; set; }

    [Parameter]
    public string EntityName { get; set; } = string.Empty;

    [Parameter]
    public EventCallback OnDataRequested { get; set; }

    [Parameter]
    public EventCallback<Guid> OnEdit { get; set; }

    [Parameter]
    public EventCallback<ExpandoObject> OnView { get; set; }

    [Parameter]
    public EventCallback OnEntityDeleted { get; set; }

    [Parameter]
    public bool HasUpdatePermission { get; set; }

    [Parameter]
    public bool HasDeletePermission { get; set; }

    [Parameter]
    public List<DynamicPageGridColumn> PageColumns { get; set; } = new();

    /// <summary>
    /// Keyed by a foreign-key property name (a column's PropertyName); the QuickLookOrder of each
    /// listed field picks and orders the tooltip fields for that relation.
    /// </summary>
    [Parameter]
    public Dictionary<string, List<DynamicEntityUiFormPropertyDefinition>>? ForeignKeyViewFormFields { get; set; }

    [Parameter]
    public List<DynamicBlazorPageModel> PageChilds { get; set; } = new();

    [Parameter]
    public EventCallback<(string ChildEntityName, Guid ParentId)> OnChildEntityOpen { get; set; }

    /// <summary>
    /// Keys are mapped through GetForeignKeyName to property names whose columns are hidden,
    /// because the parent already fixes those values.
    /// </summary>
    [Parameter]
    public Dictionary<string, Guid> ParentEntities { get; set; } = new();

    [Parameter]
    public EventCallback<(ExpandoObject Record, string KeyFieldName)> OnForeignKeyView { get; set; }

    [Parameter]
    public List<ForeignAccessActionInfo> ForeignAccessActions { get; set; } = new();

    [Parameter]
    public EventCallback<(ForeignAccessActionInfo Action, Guid RecordId)> OnForeignAccessOpen { get; set; }

    /// <summary>
    /// Keys are used directly as property names whose columns are hidden from the grid.
    /// </summary>
    [Parameter]
    public Dictionary<string, Guid> ForeignKeyFilters { get; set; } = new();

    /// <summary>
    /// When set, its source entity and property names are sent along with every delete request.
    /// </summary>
    [Parameter]
    public ForeignAccessActionInfo? ForeignAccessContext { get; set; }

    [Inject]
    private IStringLocalizer<AbpUiResource> StringLocalizer { get; set; } = default!;

    [Inject]
    protected IDynamicEntityAppService DynamicEntityAppService { get; set; } = default!;

    /// <summary>
    /// Stays false until RecalculateColumns runs with at least one page column, and nothing sets it
    /// back to false; until then only the wrapper div renders, so the grid is never built without
    /// columns.
    /// </summary>
    private bool AreColumnsReady;

    protected List<DisplayColumnInfo> DisplayColumns { get; set; } = new();

    /// <summary>
    /// Runs on every parameter update from the parent, so column changes and changes to hidden
    /// parent or filter keys take effect on the next render.
    /// </summary>
    protected override void OnParametersSet()
    {
        RecalculateColumns();
        base.OnParametersSet();
    }

    private void RecalculateColumns()
    {
        // An empty or null PageColumns leaves the previous DisplayColumns and AreColumnsReady
        // untouched rather than clearing them.
        if (PageColumns == null || PageColumns.Count == 0)
        {
            return;
        }

        var parentFieldNames = ParentEntities.Keys.Select(ExpandoObjectExtensions.GetForeignKeyName).ToHashSet();
        var fkFilterFields = ForeignKeyFilters.Keys.ToHashSet();

        // Foreign-key columns bind to a companion display field, so a column with PropertyName
        // CustomerId reads CustomerId__Display, while PropertyName keeps the raw key for tooltip
        // and link lookups. Enum columns with a localization name get a converter that reads the
        // raw property as a string from the whole row and passes it to GetLocalizedEnumValue.
        DisplayColumns = PageColumns
            .Where(x => !parentFieldNames.Contains(x.PropertyName) && !fkFilterFields.Contains(x.PropertyName))
            .Select(x => new DisplayColumnInfo
            {
                Title = x.Title,
                PropertyName = x.PropertyName,
                DataField = x.IsForeignKey
                    ? x.PropertyName + "__Display"
                    : x.PropertyName,
                IsForeignKey = x.IsForeignKey,
                ValueConverter = x.Type == EntityPropertyType.Enum && !x.EnumLocalizationName.IsNullOrWhiteSpace()
                    ? item => GetLocalizedEnumValue(x.EnumLocalizationName, ExpandoObjectExtensions.GetValue<string>(item.As<ExpandoObject>(), x.PropertyName))
                    : null
            })
            .ToList();

        AreColumnsReady = true;
    }

    protected async Task OnDataGridReadAsync(DataGridReadDataEventArgs<ExpandoObject> e)
    {
        // Only columns with an active direction count, ordered by SortIndex so multi-column
        // sorting keeps the order the user set; each item uses the grid's Field, which is the
        // column's DataField.
        var sortingItems = e.Columns
            .Where(c => c.SortDirection is not SortDirection.Default)
            .OrderBy(c => c.SortIndex)
            .Select(c => new DynamicEntityListSortingItemDto
            {
                Name = c.Field!,
                IsDescending = c.SortDirection == SortDirection.Descending
            })
            .ToList();

        // With no active sort, the list falls back to ascending on the first display column's
        // DataField; if that column is a foreign key CustomerId, the fallback sorts on
        // CustomerId__Display.
        if (sortingItems.Count == 0 && DisplayColumns.Count > 0)
        {
            sortingItems.Add(new DynamicEntityListSortingItemDto
            {
                Name = DisplayColumns.First().DataField,
                IsDescending = false
            });
        }

        // Sort and page are reported before OnDataRequested, so a parent that stores them in these
        // callbacks has the new values when it reloads.
        await SortingsChanged.InvokeAsync(sortingItems).ConfigureAwait(false);
        await CurrentPageChanged.InvokeAsync(e.Page).ConfigureAwait(false);
        await OnDataRequested.InvokeAsync().ConfigureAwait(false);
    }

    private async Task ViewRecordAsync(ExpandoObject record)
    {
        await OnView.InvokeAsync(record).ConfigureAwait(false);
    }

    private async Task EditRecordAsync(ExpandoObject record)
    {
        // Edit passes only the record's Guid id, while View passes the whole record.
        var id = ExpandoObjectExtensions.GetEntityGuidId(record);
        await OnEdit.InvokeAsync(id).ConfigureAwait(false);
    }

    private async Task DeleteItemAsync(ExpandoObject record)
    {
        var id = ExpandoObjectExtensions.GetEntityGuidId(record);
        await DeleteRecordAsync(id).ConfigureAwait(false);
    }

    private async Task OpenChildEntityAsync(ExpandoObject record, string childEntityName)
    {
        var parentId = ExpandoObjectExtensions.GetEntityGuidId(record);
        await OnChildEntityOpen.InvokeAsync((childEntityName, parentId)).ConfigureAwait(false);
    }

    private async Task OpenForeignAccessAsync(ExpandoObject record, ForeignAccessActionInfo action)
    {
        var recordId = ExpandoObjectExtensions.GetEntityGuidId(record);
        await OnForeignAccessOpen.InvokeAsync((action, recordId)).ConfigureAwait(false);
    }

    private async Task ViewForeignKeyAsync(ExpandoObject record, string foreignKeyField)
    {
        await OnForeignKeyView.InvokeAsync((record, foreignKeyField)).ConfigureAwait(false);
    }

    /// <summary>
    /// The success notification and OnEntityDeleted fire only after the service call returns; any
    /// exception skips both and goes to HandleErrorAsync, so the parent does not reload after a
    /// failed delete.
    /// </summary>
    private async Task DeleteRecordAsync(Guid id)
    {
        try
        {
            ForeignAccessContextDto? foreignAccessContext = null;
            if (ForeignAccessContext != null)
            {
                foreignAccessContext = new ForeignAccessContextDto
                {
                    SourceEntityName = ForeignAccessContext.SourceEntityName,
                    SourcePropertyName = ForeignAccessContext.SourcePropertyName
                };
            }

            await DynamicEntityAppService.DeleteAsync(EntityName, id, foreignAccessContext);
            await Notify.Success(StringLocalizer["DeletedSuccessfully"]);
            await OnEntityDeleted.InvokeAsync();
        }
        catch (Exception ex)
        {
            await HandleErrorAsync(ex).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns null when the row has no such key. A converter runs only for a non-null value and
    /// receives the whole row, not the cell value, because enum converters read their own property
    /// from the row.
    /// </summary>
    protected object? GetColumnValue(ExpandoObject record, string fieldName, Func<object, object?>? valueConverter = null)
    {
        if (!((IDictionary<string, object?>)record).TryGetValue(fieldName, out var value))
        {
            return null;
        }

        if (valueConverter != null && value != null)
        {
            return valueConverter(record);
        }

        return value;
    }

    protected bool HasForeignKeyData(ExpandoObject record, string foreignKeyFieldName)
    {
        return ForeignKeyDataHelper.HasRelationData(record, foreignKeyFieldName);
    }

    /// <summary>
    /// Builds the tooltip from the navigation object named by stripping the "Id" postfix, so
    /// CustomerId reads the Customer entry. It returns an empty string when that entry is missing
    /// or null, converts to an empty dictionary, or yields no lines, and the caller then renders a
    /// plain link.
    /// </summary>
    protected string GetQuickLookTooltip(ExpandoObject record, string foreignKeyFieldName)
    {
        var dict = (IDictionary<string, object?>)record;
        var navName = foreignKeyFieldName.RemovePostFix("Id");

        if (!dict.TryGetValue(navName, out var navValue) || navValue == null)
        {
            return "";
        }

        var relationData = DynamicDataHelper.ConvertToDictionary(navValue);
        if (relationData.Count == 0)
        {
            return "";
        }

        // The display value becomes the header and is also used to skip duplicate field values
        // below.
        var displayField = foreignKeyFieldName + "__Display";
        string? displayValue = null;
        if (dict.TryGetValue(displayField, out var dv) && dv != null)
        {
            displayValue = dv.ToString();
        }

        var fields = GetQuickLookFields(foreignKeyFieldName, relationData.Keys);

        var lines = new List<string>();
        foreach (var fieldName in fields)
        {
            if (relationData.TryGetValue(fieldName, out var val) && val != null)
            {
                var valStr = val.ToString()!;
                // Blank values and values equal to the display value are dropped, so the header is
                // not repeated in the field list.
                if (!string.IsNullOrWhiteSpace(valStr) && valStr != displayValue)
                {
                    // Keeps each line near 100 characters: a field named Name leaves 100 - 4 - 2 =
                    // 94 characters for the value, and a very long field name still leaves at
                    // least 4. Names and values are HTML-encoded, while the divider below is raw
                    // markup.
                    var maxValueLength = Math.Max(4, 100 - fieldName.Length - 2);
                    lines.Add($"{WebUtility.HtmlEncode(fieldName)}: {WebUtility.HtmlEncode(AbpStringExtensions.TruncateWithPostfix(valStr, maxValueLength))}");
                }
            }
        }

        if (lines.Count == 0)
        {
            return "";
        }

        var sb = new StringBuilder();

        if (!string.IsNullOrWhiteSpace(displayValue))
        {
            // The header is the upper-cased display value truncated to 98 characters, followed by
            // a divider, and is added only when there is at least one field line.
            sb.AppendLine($"★ {WebUtility.HtmlEncode(AbpStringExtensions.TruncateWithPostfix(displayValue.ToUpperInvariant(), 98))}");
            sb.AppendLine("<hr class='tippy-divider' />");
        }

        foreach (var line in lines)
        {
            sb.AppendLine(line);
        }

        // TrimEnd removes the trailing newline left by the last AppendLine.
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Excludes __Display companions and audit fields. If the relation has configured fields with a
    /// QuickLookOrder of 0 or more that exist in the data, they are returned from highest order to
    /// lowest, so orders 0, 2 and 1 give 2, 1, 0. Otherwise the first five remaining keys are used
    /// in dictionary order.
    /// </summary>
    private List<string> GetQuickLookFields(string foreignKeyFieldName, IEnumerable<string> keys)
    {
        var nonAuditKeys = keys
            .Where(k => !k.EndsWith("__Display") && !DynamicDataHelper.IsAuditField(k))
            .ToList();

        if (ForeignKeyViewFormFields != null &&
            ForeignKeyViewFormFields.TryGetValue(foreignKeyFieldName, out var formFields) &&
            formFields != null)
        {
            var quickLookFieldNames = formFields
                .Where(f => f.QuickLookOrder.HasValue && f.QuickLookOrder.Value >= 0)
                .OrderByDescending(f => f.QuickLookOrder!.Value)
                .Select(f => f.Name)
                .Where(name => nonAuditKeys.Contains(name))
                .ToList();

            if (quickLookFieldNames.Count > 0)
            {
                return quickLookFieldNames;
            }
        }

        return nonAuditKeys.Take(5).ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dynamic-data-grid-wrapper");
        if (AreColumnsReady)
        {
            builder.OpenComponent<DataGrid<ExpandoObject>>(2);
            // ReadData drives loading: the grid raises it with its current page and sort columns,
            // and OnDataGridReadAsync hands them to the parent.
            builder.AddComponentParameter(3, "ReadData", EventCallback.Factory.Create<DataGridReadDataEventArgs<ExpandoObject>>(this, OnDataGridReadAsync));
            builder.AddComponentParameter(4, "Data", (IEnumerable<ExpandoObject>)Data);
            builder.AddComponentParameter(5, "TotalItems", TotalItems);
            builder.AddComponentParameter(6, "ShowPager", true);
            builder.AddComponentParameter(7, "PageSize", PageSize);
            builder.AddComponentParameter(8, "Page", CurrentPage);
            builder.AddComponentParameter(9, "Responsive", true);
            builder.AddComponentParameter(10, "Sortable", true);
            builder.AddComponentParameter(11, "SortMode", DataGridSortMode.Multiple);
            // The column definitions are passed as a render fragment, so BuildColumns runs inside
            // the grid's own render.
            builder.AddAttribute(12, "DataGridColumns", (RenderFragment)BuildColumns);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        // The actions column comes first and is excluded from sorting and filtering, so it never
        // appears in the sort list.
        builder.OpenComponent<DataGridColumn<ExpandoObject>>(13);
        builder.AddComponentParameter(14, "Caption", L["Actions"].Value);
        builder.AddComponentParameter(15, "Sortable", false);
        builder.AddComponentParameter(16, "Filterable", false);
        builder.AddAttribute(17, "DisplayTemplate", (RenderFragment<CellDisplayContext<ExpandoObject>>)BuildActionsTemplate);
        builder.CloseComponent();

        foreach (var column in DisplayColumns)
        {
            // CreationTime starts sorted descending; that initial direction appears in the first
            // ReadData sort list, so the fallback sort is not used while that column is shown.
            var sortDirection = column.DataField == "CreationTime" ? SortDirection.Descending : SortDirection.Default;
            builder.OpenComponent<DataGridColumn<ExpandoObject>>(48);
            builder.AddComponentParameter(49, "Field", column.DataField);
            builder.AddComponentParameter(50, "Caption", column.Title);
            builder.AddComponentParameter(51, "Sortable", true);
            builder.AddComponentParameter(52, "SortDirection", sortDirection);
            builder.AddAttribute(53, "DisplayTemplate", (RenderFragment<CellDisplayContext<ExpandoObject>>)(context => cellBuilder =>
            {
                // Four cell forms: a link inside a tooltip when relation data yields a non-empty
                // tooltip, a plain link when relation data exists but the tooltip is empty, a
                // plain span for a foreign key without relation data, and the raw or converted
                // value for any other column.
                var item = context.Item;
                // The foreign-key lookups use the column's property name as the key field name,
                // not the "__Display" data field.
                if (column.IsForeignKey && HasForeignKeyData(item, column.PropertyName))
                {
                    var tooltip = GetQuickLookTooltip(item, column.PropertyName);
                    if (!string.IsNullOrEmpty(tooltip))
                    {
                        cellBuilder.OpenComponent<Tooltip>(54);
                        cellBuilder.AddComponentParameter(55, "Text", tooltip);
                        cellBuilder.AddComponentParameter(56, "Multiline", true);
                        cellBuilder.AddComponentParameter(57, "Placement", TooltipPlacement.Top);
                        cellBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(linkBuilder =>
                        {
                            linkBuilder.OpenElement(59, "a");
                            linkBuilder.AddAttribute(60, "href", "javascript:void(0)");
                            // The click handler passes PropertyName, the key field, so the parent
                            // receives the row and the raw foreign-key name.
                            linkBuilder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewForeignKeyAsync(item, column.PropertyName)));
                            linkBuilder.AddAttribute(62, "style", ForeignKeyLinkStyle);
                            linkBuilder.AddContent(63, GetColumnValue(item, column.DataField, column.ValueConverter));
                            linkBuilder.CloseElement();
                        }));
                        cellBuilder.CloseComponent();
                        return;
                    }

                    cellBuilder.OpenElement(64, "a");
                    cellBuilder.AddAttribute(65, "href", "javascript:void(0)");
                    cellBuilder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewForeignKeyAsync(item, column.PropertyName)));
                    cellBuilder.AddAttribute(67, "style", ForeignKeyLinkStyle);
                    cellBuilder.AddContent(68, GetColumnValue(item, column.DataField, column.ValueConverter));
                    cellBuilder.CloseElement();
                    return;
                }

                if (column.IsForeignKey)
                {
                    cellBuilder.OpenElement(69, "span");
                    cellBuilder.AddContent(70, GetColumnValue(item, column.DataField, column.ValueConverter));
                    cellBuilder.CloseElement();
                    return;
                }

                cellBuilder.AddContent(71, GetColumnValue(item, column.DataField, column.ValueConverter));
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Builds each row's dropdown: View is always present, Edit and Delete depend on the permission
    /// flags, and one item is added for each child page and each foreign-access action.
    /// </summary>
    private RenderFragment BuildActionsTemplate(CellDisplayContext<ExpandoObject> context)
    {
        return builder =>
        {
            builder.OpenComponent<Dropdown>(18);
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(dropdownBuilder =>
            {
                dropdownBuilder.OpenComponent<DropdownToggle>(20);
                dropdownBuilder.AddComponentParameter(21, "Color", Color.Primary);
                dropdownBuilder.AddComponentParameter(22, "Size", Size.Small);
                dropdownBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(toggleBuilder => toggleBuilder.AddContent(24, L["Actions"].Value)));
                dropdownBuilder.CloseComponent();

                dropdownBuilder.OpenComponent<DropdownMenu>(26);
                dropdownBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.OpenComponent<DropdownItem>(28);
                    // Each handler captures context.Item, so clicks act on the row that rendered
                    // the menu.
                    menuBuilder.AddComponentParameter(29, "Clicked", EventCallback.Factory.Create<object>(this, () => ViewRecordAsync(context.Item)));
                    menuBuilder.AddAttribute(30, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(31, L["View"].Value)));
                    menuBuilder.CloseComponent();

                    if (HasUpdatePermission)
                    {
                        menuBuilder.OpenComponent<DropdownItem>(32);
                        menuBuilder.AddComponentParameter(33, "Clicked", EventCallback.Factory.Create<object>(this, () => EditRecordAsync(context.Item)));
                        menuBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(35, L["Edit"].Value)));
                        menuBuilder.CloseComponent();
                    }

                    if (HasDeletePermission)
                    {
                        menuBuilder.OpenComponent<DropdownItem>(36);
                        menuBuilder.AddComponentParameter(37, "Clicked", EventCallback.Factory.Create<object>(this, () => DeleteItemAsync(context.Item)));
                        menuBuilder.AddAttribute(38, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(39, L["Delete"].Value)));
                        menuBuilder.CloseComponent();
                    }

                    // A foreach variable is fresh in each iteration, so every item's lambda keeps
                    // its own child rather than the last one.
                    foreach (var child in PageChilds)
                    {
                        menuBuilder.OpenComponent<DropdownItem>(40);
                        menuBuilder.AddComponentParameter(41, "Clicked", EventCallback.Factory.Create<object>(this, () => OpenChildEntityAsync(context.Item, child.Name)));
                        // Child and action titles are passed through the localizer, so
                        // untranslated titles appear as given.
                        menuBuilder.AddAttribute(42, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(43, L[child.Title].Value)));
                        menuBuilder.CloseComponent();
                    }

                    foreach (var action in ForeignAccessActions)
                    {
                        menuBuilder.OpenComponent<DropdownItem>(44);
                        menuBuilder.AddComponentParameter(45, "Clicked", EventCallback.Factory.Create<object>(this, () => OpenForeignAccessAsync(context.Item, action)));
                        menuBuilder.AddAttribute(46, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(47, L[action.Title].Value)));
                        menuBuilder.CloseComponent();
                    }
                }));
                dropdownBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        };
    }

    /// <summary>
    /// Column model derived from a page column; PropertyName holds the entity property and
    /// DataField the field the grid binds and sorts on.
    /// </summary>
    protected class DisplayColumnInfo
    {
        public string Title { get; set; } = string.Empty;

        public string PropertyName { get; set; } = string.Empty;

        public string DataField { get; set; } = string.Empty;

        public bool IsForeignKey { get; set; }

        /// <summary>
        /// Receives the whole row as object, not the cell value, and returns the text to display.
        /// </summary>
        public Func<object, string>? ValueConverter { get; set; }
    }
}
