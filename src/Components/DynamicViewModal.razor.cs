/*
 * Shows one dynamic-entity record read-only in a Blazorise modal and lets the user follow
 * foreign-key links into related records, with a back stack and breadcrumbs. ShowAsync and
 * ShowForeignKeyAsync reset all view state and open the modal. OnForeignKeyClickedAsync drills
 * down through ShowRelatedEntityAsync. Every load goes through LoadRecordAsync, which saves the
 * current view as a ViewState before it replaces Title, RecordData and Fields. Foreign-key display
 * names are fetched after the first render into a per-view cache, which is saved and restored with
 * each history entry. The render tree is built by hand in BuildRenderTree and its helpers, which
 * all read this shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Volo.Abp.AspNetCore.Components;
using Volo.Abp.LowCode.Blazor.Helpers;
using Volo.Abp.LowCode.UI;

namespace Volo.Abp.LowCode.Blazor.Components
{
    public class DynamicViewModal : LowCodeComponentBase
    {
        [Inject]
        protected IDynamicEntityAppService DynamicEntityAppService { get; set; } = default!;

        [Inject]
        protected IDynamicEntityUIAppService DynamicEntityUIAppService { get; set; } = default!;

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it is null until the component has
        /// rendered once; both Show methods end by calling Show on it.
        /// </summary>
        protected Modal ModalRef { get; set; } = default!;

        protected string Title { get; set; } = string.Empty;

        /// <summary>
        /// The order of this list is the display order. Hidden and key fields stay in it but are
        /// skipped by BuildFields.
        /// </summary>
        protected List<DynamicEntityUiFormPropertyDefinition> Fields { get; set; } = new();

        /// <summary>
        /// Besides plain values it may hold "&lt;name&gt;__Display" entries and navigation-property
        /// objects, which the foreign-key lookups read. The reference itself matters:
        /// FetchForeignKeyDisplayNamesAsync compares it by reference to tell whether another view
        /// was loaded meanwhile.
        /// </summary>
        protected Dictionary<string, object?> RecordData { get; set; } = new();

        /// <summary>
        /// Set only while OnForeignKeyClickedAsync fetches a related record by id; it drives the
        /// spinner overlay in BuildBody.
        /// </summary>
        protected bool IsLoading { get; set; }

        /// <summary>
        /// Earlier views, oldest first. The last entry is the one Back returns to, and every entry
        /// is a breadcrumb. The current view is never in this list.
        /// </summary>
        protected List<ViewState> NavigationHistory { get; set; } = new();

        /// <summary>
        /// Maps a foreign-key field name to its fetched display text for the current view only. It
        /// is copied into each ViewState when pushed and refilled when one is restored.
        /// </summary>
        private readonly Dictionary<string, string> _foreignKeyDisplayValues = new();

        public async Task ShowAsync(
            string title,
            Dictionary<string, object?> recordData,
            List<DynamicEntityUiFormPropertyDefinition> fields)
        {
            // Emptying Title and RecordData before loading makes LoadRecordAsync skip its push, so
            // a view left over from an earlier opening never enters the history and no back button
            // appears.
            NavigationHistory.Clear();
            _foreignKeyDisplayValues.Clear();
            Title = string.Empty;
            RecordData = new Dictionary<string, object?>();
            Fields = new List<DynamicEntityUiFormPropertyDefinition>();

            await LoadRecordAsync(title, recordData, fields).ConfigureAwait(false);

            // Show runs only after LoadRecordAsync has awaited every foreign-key display lookup,
            // one after another.
            await ModalRef.Show().ConfigureAwait(false);
        }

        /// <summary>
        /// Pushes the current view only when it has a title and at least one value. For example,
        /// right after a reset Title is empty and nothing is pushed. Drilling from record A to
        /// record B pushes A, so the history count becomes 1 and the header switches to
        /// breadcrumbs.
        /// </summary>
        private async Task LoadRecordAsync(string title, Dictionary<string, object?> recordData, List<DynamicEntityUiFormPropertyDefinition> fields)
        {
            if (!string.IsNullOrEmpty(Title) && RecordData.Count > 0)
            {
                // A copy is needed because the live cache is cleared and refilled for the next
                // view. Storing the live dictionary would leave the saved entry holding the next
                // record's names.
                var currentDisplayCache = new Dictionary<string, string>(_foreignKeyDisplayValues);
                NavigationHistory.Add(new ViewState(Title, RecordData, Fields, currentDisplayCache));
            }

            Title = title;
            RecordData = recordData;
            Fields = NormalizeFields(fields);
            // Cleared before the render so the new record never shows labels cached for the
            // previous one.
            _foreignKeyDisplayValues.Clear();

            // The first render shows the new record with raw key values while the names are
            // fetched; FetchForeignKeyDisplayNamesAsync renders again when it is done.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            await FetchForeignKeyDisplayNamesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// When any field has a non-negative QuickLookOrder, fields are sorted by it in descending
        /// order. Fields without one, or with a negative one, sort last through int.MinValue, and
        /// ties are ordered by Name. For example, orders 1, 5 and none give 5, 1, none. When no
        /// field qualifies, the same list instance is returned unsorted.
        /// </summary>
        private static List<DynamicEntityUiFormPropertyDefinition> NormalizeFields(
            List<DynamicEntityUiFormPropertyDefinition> fields)
        {
            if (fields.Any(f => f.QuickLookOrder is >= 0))
            {
                return fields
                    .OrderByDescending(f => f.QuickLookOrder is >= 0 ? f.QuickLookOrder!.Value : int.MinValue)
                    .ThenBy(f => f.Name)
                    .ToList();
            }

            return fields;
        }

        /// <summary>
        /// The saved display cache is restored with the entry, so no lookups are repeated. An empty
        /// history does nothing.
        /// </summary>
        protected async Task NavigateBackAsync()
        {
            if (NavigationHistory.Count == 0)
            {
                return;
            }

            var previous = NavigationHistory[^1];
            NavigationHistory.RemoveAt(NavigationHistory.Count - 1);

            ApplyViewState(previous);
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// Restores entry index and drops it along with every later entry. For example, with
        /// history [A, B, C] and D shown, index 1 shows B and leaves [A]. An index out of range is
        /// ignored.
        /// </summary>
        protected async Task NavigateToBreadcrumbAsync(int index)
        {
            if (index < 0 || index >= NavigationHistory.Count)
            {
                return;
            }

            var target = NavigationHistory[index];
            NavigationHistory.RemoveRange(index, NavigationHistory.Count - index);

            ApplyViewState(target);
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// The cache field is readonly, so the saved entries are copied into it; the other values
        /// are assigned by reference.
        /// </summary>
        private void ApplyViewState(ViewState state)
        {
            Title = state.Title;
            RecordData = state.Data;
            Fields = state.Fields;
            _foreignKeyDisplayValues.Clear();
            foreach (var kv in state.DisplayCache)
            {
                _foreignKeyDisplayValues[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// Runs the lookups one after another. A field is skipped when it already has a non-null
        /// "__Display" value, or when its value is missing, null, not a GUID, or the empty GUID;
        /// such fields keep showing their raw value. Failures are swallowed per field, so one bad
        /// lookup does not stop the rest.
        /// </summary>
        private async Task FetchForeignKeyDisplayNamesAsync()
        {
            var fkFields = Fields
                .Where(f => f.ForeignKey != null && !f.IsHidden)
                .ToList();
            // Keeping this reference lets each result be checked against the live RecordData after
            // its await.
            var recordData = RecordData;

            foreach (var field in fkFields)
            {
                // A server-supplied display value takes precedence in GetForeignKeyDisplayValue,
                // so fetching one would be wasted.
                if (recordData.TryGetValue(field.Name + "__Display", out var existing) && existing != null)
                {
                    continue;
                }

                if (!recordData.TryGetValue(field.Name, out var fkValue) || fkValue == null)
                {
                    continue;
                }

                if (!Guid.TryParse(fkValue.ToString(), out var fkId) || fkId == Guid.Empty)
                {
                    continue;
                }

                try
                {
                    var result = await DynamicEntityAppService
                        .GetAsync(field.ForeignKey!.EntityName, fkId)
                        .ConfigureAwait(false);

                    // A record without the display property leaves the field uncached, so the raw
                    // value keeps showing. A result that comes after the user has moved to another
                    // record is dropped.
                    if (result != null && RecordData == recordData && result.TryGetValue(field.ForeignKey.DisplayPropertyName, out var displayValue))
                    {
                        // A null display property is cached as "", which GetForeignKeyDisplayValue
                        // returns ahead of the raw key, so BuildField shows the dash placeholder
                        // instead of the id.
                        _foreignKeyDisplayValues[field.Name] = displayValue?.ToString() ?? "";
                    }
                }
                catch
                {
                    // Display name fetch is best-effort, ignore errors
                }
            }

            // One render after the loop shows all fetched names at once. It also runs when the
            // user has navigated away.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// An empty conversion returns without touching the state or opening the modal. The UI
        /// definition is fetched before the reset, so the previous state stays in place until it
        /// arrives. After that it resets state the same way ShowAsync does.
        /// </summary>
        public async Task ShowForeignKeyAsync(string entityName, object? relationData)
        {
            var data = DynamicDataHelper.ConvertToDictionary(relationData);
            if (data.Count == 0)
            {
                return;
            }

            var (title, fields) = await FetchUiDefinitionAsync(entityName, data).ConfigureAwait(false);

            NavigationHistory.Clear();
            _foreignKeyDisplayValues.Clear();
            Title = string.Empty;
            RecordData = new Dictionary<string, object?>();
            Fields = new List<DynamicEntityUiFormPropertyDefinition>();

            await LoadRecordAsync(title, data, fields).ConfigureAwait(false);

            await ModalRef.Show().ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike ShowForeignKeyAsync it does not reset, so LoadRecordAsync pushes the current
        /// view; this is the drill-down path.
        /// </summary>
        private async Task ShowRelatedEntityAsync(string entityName, object? relationData)
        {
            var data = DynamicDataHelper.ConvertToDictionary(relationData);
            if (data.Count == 0)
            {
                return;
            }

            var (title, fields) = await FetchUiDefinitionAsync(entityName, data).ConfigureAwait(false);

            await LoadRecordAsync(title, data, fields).ConfigureAwait(false);
        }

        /// <summary>
        /// The title falls back to entityName. The view form's fields are used when there is at
        /// least one. A null definition, an empty form or a thrown exception all lead to fields
        /// derived from the data. Ordering is left to NormalizeFields in LoadRecordAsync.
        /// </summary>
        private async Task<(string Title, List<DynamicEntityUiFormPropertyDefinition> Fields)> FetchUiDefinitionAsync(
            string entityName,
            Dictionary<string, object?> data)
        {
            var title = entityName;
            List<DynamicEntityUiFormPropertyDefinition> fields;

            try
            {
                var uiDef = await DynamicEntityUIAppService.GetUiDefinitionAsync(entityName).ConfigureAwait(false);

                if (uiDef != null)
                {
                    if (!string.IsNullOrWhiteSpace(uiDef.Title))
                    {
                        title = uiDef.Title!;
                    }

                    fields = uiDef.ViewForm?.Fields != null && uiDef.ViewForm.Fields.Count > 0
                        ? uiDef.ViewForm.Fields
                        : BuildFieldsFromData(data);
                }
                else
                {
                    fields = BuildFieldsFromData(data);
                }
            }
            catch
            {
                fields = BuildFieldsFromData(data);
            }

            return (title, fields);
        }

        /// <summary>
        /// Each remaining key becomes a field with only Name set. Type and ForeignKey are therefore
        /// unset, so values go through FormatValueByType with the type's default and are never
        /// links. For example, the keys Name, RegionId and RegionId__Display yield Name and
        /// RegionId, minus any that DynamicDataHelper treats as audit fields.
        /// </summary>
        private static List<DynamicEntityUiFormPropertyDefinition> BuildFieldsFromData(
            Dictionary<string, object?> data)
        {
            return data.Keys
                .Where(k => !k.EndsWith("__Display") && !DynamicDataHelper.IsAuditField(k))
                .Select(k => new DynamicEntityUiFormPropertyDefinition { Name = k })
                .ToList();
        }

        /// <summary>
        /// Only hides the modal; the view state stays until the next Show call resets it.
        /// </summary>
        protected Task CloseAsync()
        {
            return ModalRef.Hide();
        }

        /// <summary>
        /// Cancels the close only for the Escape key, so Escape cannot dismiss the modal; other
        /// close reasons go ahead.
        /// </summary>
        protected virtual Task ClosingModal(ModalClosingEventArgs eventArgs)
        {
            eventArgs.Cancel = eventArgs.CloseReason == CloseReason.EscapeClosing;
            return Task.CompletedTask;
        }

        /// <summary>
        /// An embedded navigation object is used as it is. Otherwise the record is fetched by GUID
        /// while the loading overlay is shown. Entries with null values are dropped before drilling
        /// down, and a null or empty result leaves the view unchanged. The finally block clears
        /// IsLoading even when GetAsync throws, and the exception still propagates to the caller.
        /// </summary>
        protected async Task OnForeignKeyClickedAsync(DynamicEntityUiFormPropertyDefinition field)
        {
            if (field.ForeignKey == null || !TryGetForeignKeyValue(field.Name, out var relationData, out var guidId))
            {
                return;
            }

            if (relationData != null)
            {
                await ShowRelatedEntityAsync(field.ForeignKey.EntityName, relationData).ConfigureAwait(false);
            }
            else if (guidId.HasValue)
            {
                try
                {
                    IsLoading = true;
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);

                    var result = await DynamicEntityAppService
                        .GetAsync(field.ForeignKey.EntityName, guidId.Value)
                        .ConfigureAwait(false);

                    if (result != null && result.Count > 0)
                    {
                        var filteredResult = result
                            .Where(kv => kv.Value != null)
                            .ToDictionary(k => k.Key, v => v.Value);

                        await ShowRelatedEntityAsync(field.ForeignKey.EntityName, filteredResult).ConfigureAwait(false);
                    }
                }
                finally
                {
                    IsLoading = false;
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// BuildField uses this to decide whether a foreign-key value is rendered as a link.
        /// </summary>
        protected bool HasForeignKeyData(string fieldName)
        {
            return TryGetForeignKeyValue(fieldName, out _, out _);
        }

        /// <summary>
        /// Try to get FK data from RecordData:
        /// 1) navigation property (e.g., ManagedRegion) as full object
        /// 2) direct value on the FK field (e.g., ManagedRegionId) as GUID
        /// </summary>
        private bool TryGetForeignKeyValue(string foreignKeyField, out object? relationData, out Guid? guidId)
        {
            relationData = null;
            guidId = null;

            // When the name lacks the "Id" suffix, the navigation lookup uses the field name
            // itself.
            var navProperty = foreignKeyField.RemovePostFix("Id");
            if (RecordData.TryGetValue(navProperty, out var navValue) &&
                ForeignKeyDataHelper.IsValidRelationData(navValue))
            {
                relationData = navValue;
                return true;
            }

            // The empty GUID counts as no reference, in the same way as a missing or null value.
            if (RecordData.TryGetValue(foreignKeyField, out var fkValue) &&
                fkValue != null &&
                Guid.TryParse(fkValue.ToString(), out var parsed) &&
                parsed != Guid.Empty)
            {
                guidId = parsed;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Foreign-key fields go to their own formatter before the null check, since a display
        /// value may exist even when the key is null.
        /// </summary>
        protected string GetValue(DynamicEntityUiFormPropertyDefinition field)
        {
            if (field.ForeignKey != null)
            {
                return GetForeignKeyDisplayValue(field);
            }

            if (!RecordData.TryGetValue(field.Name, out var value) || value == null)
            {
                return "";
            }

            if (field.EnumValues?.Any() == true)
            {
                return GetEnumDisplayValue(field, value);
            }

            return FormatValueByType(field.Type ?? default, value);
        }

        /// <summary>
        /// Precedence: a record-supplied "__Display" value, then the fetched cache, then the raw
        /// key, then "". For example, before a lookup finishes the raw GUID text shows; afterwards
        /// the cached name replaces it on the next render.
        /// </summary>
        private string GetForeignKeyDisplayValue(DynamicEntityUiFormPropertyDefinition field)
        {
            if (RecordData.TryGetValue(field.Name + "__Display", out var displayValue) && displayValue != null)
            {
                return displayValue.ToString() ?? "";
            }

            if (_foreignKeyDisplayValues.TryGetValue(field.Name, out var cached))
            {
                return cached;
            }

            if (RecordData.TryGetValue(field.Name, out var fkValue) && fkValue != null)
            {
                return fkValue.ToString() ?? "";
            }

            return "";
        }

        private static string GetEnumDisplayValue(DynamicEntityUiFormPropertyDefinition field, object value)
        {
            // Matching on string forms lets a boxed int 2 and the string "2" both match an entry
            // whose Value prints as "2". An unmatched value shows as it is.
            var enumValue = field.EnumValues?.FirstOrDefault(e => e.Value.ToString() == value.ToString());

            return enumValue?.Name ?? value.ToString() ?? "";
        }

        /// <summary>
        /// Decimal values are shown with two decimals and group separators in the current culture,
        /// for example 1234.5 becomes 1,234.50 under en-US. DateTime values use the short date and
        /// time pattern. Values that fail to parse fall through to their raw text.
        /// </summary>
        private static string FormatValueByType(EntityPropertyType type, object value)
        {
            return type switch
            {
                EntityPropertyType.Decimal when decimal.TryParse(value.ToString(), out var num) => num.ToString("N2"),
                EntityPropertyType.DateTime when DateTime.TryParse(value.ToString(), out var date) => date.ToString("g"),
                _ => value.ToString() ?? ""
            };
        }

        /// <summary>
        /// A missing key, a null value or unparsable text gives false. bool.TryParse accepts "true"
        /// and "false" in any letter case.
        /// </summary>
        protected bool GetBoolValue(string fieldName)
        {
            if (!RecordData.TryGetValue(fieldName, out var value))
            {
                return false;
            }

            return value is bool boolVal ? boolVal : bool.TryParse(value?.ToString(), out var parsed) && parsed;
        }

        /// <summary>
        /// The sequence numbers are fixed literals that are unique across this method and its
        /// helpers, which lets Blazor's diff match frames between renders. The ChildContent
        /// fragments read the shared state again on each render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Modal>(0);
            builder.AddComponentParameter(1, "Closing", new Func<ModalClosingEventArgs, Task>(ClosingModal));
            builder.AddComponentParameter(2, "RenderMode", ModalRenderMode.LazyReload);
            builder.AddComponentParameter(3, "Size", ModalSize.ExtraLarge);
            builder.AddComponentParameter(4, "Centered", true);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildModalContent);
            builder.AddComponentReferenceCapture(87, component => ModalRef = (Modal)component);
            builder.CloseComponent();
        }

        private void BuildModalContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalContent>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ModalHeader>(8);
                content.AddAttribute(9, "ChildContent", (RenderFragment)BuildHeader);
                content.CloseComponent();

                content.OpenComponent<ModalBody>(46);
                content.AddComponentParameter(47, "Padding", Padding.Is3);
                content.AddComponentParameter(48, "Style", "position: relative;");
                content.AddAttribute(49, "ChildContent", (RenderFragment)BuildBody);
                content.CloseComponent();

                content.OpenComponent<ModalFooter>(80);
                content.AddAttribute(81, "ChildContent", (RenderFragment)BuildFooter);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// With history, the header shows a back button and a breadcrumb for each saved title,
        /// ending in the current title as the active item. Without history it shows a plain
        /// heading. The close button sits outside the flex container.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex align-items-center w-100 gap-2");

            if (NavigationHistory.Count > 0)
            {
                builder.OpenComponent<Button>(12);
                builder.AddComponentParameter(13, "Color", Color.Light);
                builder.AddComponentParameter(14, "Size", Size.Small);
                builder.AddComponentParameter(15, "Clicked", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateBackAsync));
                builder.AddComponentParameter(16, "title", L["Back"]);
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(icon =>
                {
                    icon.OpenComponent<Icon>(18);
                    icon.AddComponentParameter(19, "Name", IconName.AngleLeft);
                    icon.CloseComponent();
                }));
                builder.CloseComponent();

                builder.OpenElement(21, "nav");
                builder.AddAttribute(22, "aria-label", "breadcrumb");
                builder.AddAttribute(23, "class", "flex-grow-1 overflow-hidden");
                builder.OpenElement(24, "ol");
                builder.AddAttribute(25, "class", "breadcrumb mb-0 flex-nowrap");
                builder.AddAttribute(26, "style", "font-size: 0.9rem;");

                for (var i = 0; i < NavigationHistory.Count; i++)
                {
                    // A for loop's variable is shared by all iterations, so without this copy
                    // every click handler would see the final value and NavigateToBreadcrumbAsync
                    // would ignore it as out of range.
                    var index = i;
                    builder.OpenElement(27, "li");
                    builder.AddAttribute(28, "class", "breadcrumb-item text-truncate");
                    builder.AddAttribute(29, "style", "max-width: 200px;");
                    builder.OpenElement(30, "a");
                    builder.AddAttribute(31, "href", "javascript:void(0)");
                    builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToBreadcrumbAsync(index)));
                    builder.AddContent(33, NavigationHistory[index].Title);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(34, "li");
                builder.AddAttribute(35, "class", "breadcrumb-item active text-truncate");
                builder.AddAttribute(36, "aria-current", "page");
                builder.AddAttribute(37, "style", "max-width: 200px;");
                builder.AddContent(38, Title);
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(39, "h5");
                builder.AddAttribute(40, "class", "modal-title mb-0");
                builder.AddContent(41, Title);
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.OpenComponent<CloseButton>(43);
            builder.AddComponentParameter(44, "Clicked", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            builder.CloseComponent();
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            if (IsLoading)
            {
                // The overlay is absolutely positioned, so it covers the body only because
                // ModalBody is given position: relative in BuildModalContent.
                builder.AddMarkupContent(50, "<div style=\"position: absolute; top: 0; left: 0; right: 0; bottom: 0; background: rgba(255,255,255,0.7); display: flex; align-items: center; justify-content: center; z-index: 10;\"><span class=\"spinner-border text-primary\" role=\"status\"></span></div>");
            }

            builder.OpenComponent<Row>(51);
            builder.AddAttribute(52, "ChildContent", (RenderFragment)BuildFields);
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            // Hidden and key fields are never shown. Each field takes half the row on desktop and
            // the full width on mobile.
            foreach (var field in Fields.Where(f => !f.IsHidden && !f.IsKey))
            {
                builder.OpenComponent<Column>(53);
                builder.AddComponentParameter(54, "ColumnSize", ColumnSize.Is6.OnDesktop.Is12.OnMobile);
                builder.AddComponentParameter(55, "Margin", Margin.Is1.FromBottom);
                builder.AddAttribute(56, "ChildContent", (RenderFragment)(content => BuildField(content, field)));
                builder.CloseComponent();
            }
        }

        private void BuildField(RenderTreeBuilder builder, DynamicEntityUiFormPropertyDefinition field)
        {
            builder.OpenElement(57, "small");
            builder.AddAttribute(58, "class", "text-muted text-uppercase");
            // The label is the raw property name, with no localization.
            builder.AddContent(59, field.Name);
            builder.CloseElement();

            builder.OpenElement(61, "div");

            if (field.Type == EntityPropertyType.Boolean)
            {
                builder.OpenComponent<Badge>(62);
                // Boolean fields never go through GetValue, so enum and foreign-key settings on
                // them are ignored.
                builder.AddComponentParameter(63, "Color", GetBoolValue(field.Name) ? Color.Success : Color.Secondary);
                builder.AddAttribute(64, "ChildContent", (RenderFragment)(badge =>
                    badge.AddContent(65, (string)(GetBoolValue(field.Name) ? L["Yes"] : L["No"]))));
                builder.CloseComponent();
            }
            else
            {
                var value = GetValue(field);

                if (string.IsNullOrEmpty(value))
                {
                    builder.AddMarkupContent(66, "<span class=\"text-muted fst-italic\">-</span>");
                }
                else if (field.EnumValues?.Any() == true)
                {
                    builder.OpenComponent<Badge>(67);
                    builder.AddComponentParameter(68, "Color", Color.Info);
                    builder.AddAttribute(69, "ChildContent", (RenderFragment)(badge => badge.AddContent(70, value)));
                    builder.CloseComponent();
                }
                else if (field.ForeignKey != null && HasForeignKeyData(field.Name))
                {
                    builder.OpenElement(71, "a");
                    builder.AddAttribute(72, "href", "javascript:void(0)");
                    builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnForeignKeyClickedAsync(field)));
                    builder.AddAttribute(74, "style", "text-decoration: underline dashed; text-underline-offset: 3px; cursor: pointer;");
                    builder.AddAttribute(75, "title", (string)L["ViewDetails"]);
                    builder.AddContent(76, value);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(77, "span");
                    builder.AddContent(78, value);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        private void BuildFooter(RenderTreeBuilder builder)
        {
            // Closes through the same CloseAsync as the header's close button, so the view state
            // is kept until the next Show call.
            builder.OpenComponent<Button>(82);
            builder.AddComponentParameter(83, "Color", Color.Secondary);
            builder.AddComponentParameter(84, "Clicked", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
            builder.AddAttribute(85, "ChildContent", (RenderFragment)(content => content.AddContent(86, (string)L["Close"])));
            builder.CloseComponent();
        }
    }
}
