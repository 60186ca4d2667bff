// Stand-in for Blazorise.DataGrid: a table of registered columns with sortable headers and a pager, loading through ReadData.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazorise.DataGrid;

public enum SortDirection { Default, Ascending, Descending }

public enum DataGridSortMode { Single, Multiple }

public class CellDisplayContext<TItem>(TItem item)
{
    public TItem Item { get; } = item;
}

// SortIndex is the position among the sorted columns, in the order they were set; -1 when not sorted.
public class DataGridColumnInfo(string? field, SortDirection sortDirection, int sortIndex)
{
    public string? Field { get; } = field;
    public SortDirection SortDirection { get; } = sortDirection;
    public int SortIndex { get; } = sortIndex;
}

/// <summary>
/// Carries only the page and the columns here; Blazorise's arguments also carry the page size, a
/// cancellation token and more.
/// </summary>
public class DataGridReadDataEventArgs<TItem>(int page, IEnumerable<DataGridColumnInfo> columns) : EventArgs
{
    public int Page { get; } = page;
    public IEnumerable<DataGridColumnInfo> Columns { get; } = columns;
}

// Renders nothing itself: it registers with the grid it sits in.
public class DataGridColumn<TItem> : ComponentBase, IDisposable
{
    [Parameter] public string? Field { get; set; }
    [Parameter] public string? Caption { get; set; }
    [Parameter] public bool Sortable { get; set; } = true;
    /// <summary>
    /// Accepted but ignored in this stub, which draws no filter row; in Blazorise it decides
    /// whether the column gets a filter cell when the grid shows filters.
    /// </summary>
    [Parameter] public bool Filterable { get; set; } = true;
    [Parameter] public SortDirection SortDirection { get; set; }
    [Parameter] public RenderFragment<CellDisplayContext<TItem>>? DisplayTemplate { get; set; }
    [CascadingParameter] private DataGrid<TItem>? Grid { get; set; }

    protected override void OnInitialized() => Grid?.AddColumn(this);

    public void Dispose() => Grid?.RemoveColumn(this);
}

public class DataGrid<TItem> : ComponentBase
{
    private readonly List<DataGridColumn<TItem>> _columns = new();
    private readonly Dictionary<DataGridColumn<TItem>, SortDirection> _directions = new();
    private readonly List<DataGridColumn<TItem>> _sortOrder = new();
    private bool _rendered;

    [Parameter] public EventCallback<DataGridReadDataEventArgs<TItem>> ReadData { get; set; }
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public int? TotalItems { get; set; }
    [Parameter] public bool ShowPager { get; set; }
    [Parameter] public int PageSize { get; set; } = 10;
    [Parameter] public int Page { get; set; } = 1;
    [Parameter] public bool Responsive { get; set; }
    [Parameter] public bool Sortable { get; set; } = true;
    [Parameter] public DataGridSortMode SortMode { get; set; }
    [Parameter] public RenderFragment? DataGridColumns { get; set; }

    internal void AddColumn(DataGridColumn<TItem> column)
    {
        _columns.Add(column);
        SetDirection(column, column.SortDirection);
        if (_rendered)
        {
            StateHasChanged();
        }
    }

    internal void RemoveColumn(DataGridColumn<TItem> column)
    {
        _columns.Remove(column);
        SetDirection(column, SortDirection.Default);
        _directions.Remove(column);
    }

    private SortDirection DirectionOf(DataGridColumn<TItem> column) => _directions.GetValueOrDefault(column);

    private void SetDirection(DataGridColumn<TItem> column, SortDirection direction)
    {
        _directions[column] = direction;
        if (direction == SortDirection.Default)
        {
            _sortOrder.Remove(column);
        }
        else if (!_sortOrder.Contains(column))
        {
            _sortOrder.Add(column);
        }
    }

    // The columns have registered by the first render's end, so the first read sees them.
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _rendered = true;
            StateHasChanged();
            await ReadAsync(Page).ConfigureAwait(false);
        }
    }

    private Task ReadAsync(int page) => ReadData.InvokeAsync(new DataGridReadDataEventArgs<TItem>(
        page,
        _columns.Select(c => new DataGridColumnInfo(c.Field, DirectionOf(c), _sortOrder.IndexOf(c))).ToList()));

    // Ascending, Descending, back to Default; in Single mode the other columns lose their sort.
    private Task SortAsync(DataGridColumn<TItem> column)
    {
        var next = DirectionOf(column) switch
        {
            SortDirection.Default => SortDirection.Ascending,
            SortDirection.Ascending => SortDirection.Descending,
            _ => SortDirection.Default
        };
        if (SortMode == DataGridSortMode.Single)
        {
            foreach (var other in _columns.Where(c => c != column))
            {
                SetDirection(other, SortDirection.Default);
            }
        }

        SetDirection(column, next);
        return ReadAsync(Page);
    }

    // A registered field's value: the dictionary entry for ExpandoObject items, else the property.
    private static object? ValueOf(TItem item, string? field) => field is null ? null : item switch
    {
        IDictionary<string, object?> values => values.TryGetValue(field, out var value) ? value : null,
        null => null,
        _ => item.GetType().GetProperty(field)?.GetValue(item)
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<DataGrid<TItem>>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", DataGridColumns);
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", Responsive ? "table-responsive" : null);
        builder.OpenElement(6, "table");
        builder.AddAttribute(7, "class", "table table-striped table-hover");
        builder.OpenElement(8, "thead");
        builder.OpenElement(9, "tr");
        foreach (var column in _columns)
        {
            builder.OpenElement(10, "th");
            if (Sortable && column.Sortable)
            {
                builder.AddAttribute(11, "style", "cursor: pointer");
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create(this, () => SortAsync(column)));
            }

            builder.AddContent(13, column.Caption);
            builder.AddContent(14, DirectionOf(column) switch
            {
                SortDirection.Ascending => " ▲",
                SortDirection.Descending => " ▼",
                _ => null
            });
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(15, "tbody");
        foreach (var item in Data ?? Enumerable.Empty<TItem>())
        {
            builder.OpenElement(16, "tr");
            foreach (var column in _columns)
            {
                builder.OpenElement(17, "td");
                if (column.DisplayTemplate is not null)
                {
                    builder.AddContent(18, column.DisplayTemplate(new CellDisplayContext<TItem>(item)));
                }
                else
                {
                    builder.AddContent(19, ValueOf(item, column.Field));
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        if (ShowPager)
        {
            // TotalItems / PageSize pages; the current one is the Page the parent passes back.
            var total = TotalItems ?? Data?.Count() ?? 0;
            var pages = Math.Max(1, PageSize > 0 ? (total + PageSize - 1) / PageSize : 1);
            builder.OpenElement(20, "nav");
            builder.OpenElement(21, "ul");
            builder.AddAttribute(22, "class", "pagination");
            // One button per page and no first, previous, next or last buttons, unlike Blazorise's
            // pager.
            for (var page = 1; page <= pages; page++)
            {
                var target = page;
                builder.OpenElement(23, "li");
                builder.AddAttribute(24, "class", page == Page ? "page-item active" : "page-item");
                builder.OpenElement(25, "button");
                builder.AddAttribute(26, "type", "button");
                builder.AddAttribute(27, "class", "page-link");
                builder.AddAttribute(28, "onclick", EventCallback.Factory.Create(this, () => ReadAsync(target)));
                builder.AddContent(29, page);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
