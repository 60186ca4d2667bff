/*
 * Renders an Export dropdown with Excel and CSV items. Each item builds a download URL for the
 * entity's server export endpoint and sends the browser there with a full page load. The URL
 * carries a download token and, when present, the current filter, sort and search state as query
 * parameters. Clicking an item calls ExportToExcelFileAsync or ExportToCsvFileAsync, which both
 * pass their endpoint to DownloadAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;
using Blazorise;
using System.Collections.Generic;
using System;
using Volo.Abp.AspNetCore.Components.Web;
using Volo.Abp.Json;

namespace Volo.Abp.LowCode.Blazor.Components;

public class DynamicEntityExportDropdown : LowCodeComponentBase
{
    /// <summary>
    /// The {0} placeholder takes EntityName through string.Format, without escaping. For example,
    /// "Book" gives "api/low-code/entities/Book/export-as-excel".
    /// </summary>
    protected const string ExportToExcelEndpoint = "api/low-code/entities/{0}/export-as-excel";
    protected const string ExportToCsvEndpoint = "api/low-code/entities/{0}/export-as-csv";

    [Parameter]
    public string EntityName { get; set; } = string.Empty;

    /// <summary>
    /// When this is null, only the token goes into the export query.
    /// </summary>
    [Parameter]
    public DynamicEntityListRequestDto? CurrentFilter { get; set; }

    [Inject]
    protected IDynamicEntityAppService DynamicEntityAppService { get; set; } = default!;

    [Inject]
    protected IServerUrlProvider ServerUrlProvider { get; set; } = default!;

    [Inject]
    protected NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    protected IJsonSerializer JsonSerializer { get; set; } = default!;

    protected virtual async Task ExportToExcelFileAsync()
    {
        await DownloadAsync(string.Format(ExportToExcelEndpoint, EntityName)).ConfigureAwait(false);
    }

    protected virtual async Task ExportToCsvFileAsync()
    {
        await DownloadAsync(string.Format(ExportToCsvEndpoint, EntityName)).ConfigureAwait(false);
    }

    /// <summary>
    /// Collects query parts in order: the token first, then filters, sortings and search text. Each
    /// value is escaped with Uri.EscapeDataString, and the parts are joined with "&amp;".
    /// </summary>
    private async Task DownloadAsync(string endpoint)
    {
        var queryParts = new List<string>();

        // Request a short-lived download token so the export URL carries no long-lived credentials.
        var tokenResult = await DynamicEntityAppService.GetDownloadTokenAsync(EntityName).ConfigureAwait(false);
        queryParts.Add($"token={tokenResult.Token}");

        // forward active DataGrid filter to export
        if (CurrentFilter != null)
        {
            // Every field of a filter uses the same index, so the server can group them into one
            // element. A filter named "Title" with value "a b" gives
            // "filters[0].name=Title&filters[0].value=a%20b" followed by its filterType.
            for (var i = 0; i < CurrentFilter.Filters.Count; i++)
            {
                var filter = CurrentFilter.Filters[i];
                queryParts.Add($"filters[{i}].name={Uri.EscapeDataString(filter.Name)}");
                // A null value is left out entirely rather than sent as an empty string.
                if (filter.Value != null)
                {
                    queryParts.Add($"filters[{i}].value={Uri.EscapeDataString(filter.Value)}");
                }
                queryParts.Add($"filters[{i}].filterType={Uri.EscapeDataString(filter.FilterType.ToString())}");
            }

            for (var i = 0; i < CurrentFilter.Sortings.Count; i++)
            {
                var sorting = CurrentFilter.Sortings[i];
                queryParts.Add($"sortings[{i}].name={Uri.EscapeDataString(sorting.Name)}");
                // Ascending order is sent by leaving out the isDescending key.
                if (sorting.IsDescending)
                {
                    queryParts.Add($"sortings[{i}].isDescending=true");
                }
            }

            // Null or empty search text adds no searchText parameter.
            if (!string.IsNullOrEmpty(CurrentFilter.SearchText))
            {
                queryParts.Add($"searchText={Uri.EscapeDataString(CurrentFilter.SearchText)}");
            }
        }

        // The endpoint has no leading slash, so the base URL must end with one for the two to
        // join.
        var lowCodeBaseUrl = await ServerUrlProvider.GetBaseUrlAsync("LowCode").ConfigureAwait(false);

        var query = string.Join("&", queryParts);
        // The token part is always present, so the "?" is always followed by a query.
        var url = lowCodeBaseUrl + endpoint + "?" + query;

        // forceLoad makes the browser send a real HTTP request instead of routing on the client,
        // so the browser handles the file response itself.
        NavigationManager.NavigateTo(url, forceLoad: true);
    }

    /// <summary>
    /// The render tree is built by hand. The sequence numbers are fixed literals that the diffing
    /// relies on, so any new frame needs its own unique number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Dropdown>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(dropdownBuilder =>
        {
            dropdownBuilder.OpenComponent<DropdownToggle>(2);
            dropdownBuilder.AddAttribute(3, "Color", Color.Primary);
            dropdownBuilder.AddAttribute(4, "Outline", true);
            dropdownBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(toggleBuilder =>
            {
                toggleBuilder.OpenComponent<Icon>(6);
                toggleBuilder.AddAttribute(7, "Name", IconName.Download);
                toggleBuilder.CloseComponent();
                toggleBuilder.AddContent(8, " ");
                toggleBuilder.AddContent(9, (string)L["Export"]);
            }));
            dropdownBuilder.CloseComponent();
            dropdownBuilder.AddMarkupContent(10, "\r\n    ");
            dropdownBuilder.OpenComponent<DropdownMenu>(11);
            dropdownBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(menuBuilder =>
            {
                menuBuilder.OpenComponent<DropdownItem>(13);
                // Passing this as the receiver lets the component re-render after the export
                // handler finishes.
                menuBuilder.AddAttribute(14, "Clicked", EventCallback.Factory.Create<object>(this, ExportToExcelFileAsync));
                menuBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.AddContent(16, (string)L["ToExcel"]);
                }));
                menuBuilder.CloseComponent();
                menuBuilder.AddMarkupContent(17, "\r\n        ");
                menuBuilder.OpenComponent<DropdownItem>(18);
                menuBuilder.AddAttribute(19, "Clicked", EventCallback.Factory.Create<object>(this, ExportToCsvFileAsync));
                menuBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.AddContent(21, (string)L["ToCSV"]);
                }));
                menuBuilder.CloseComponent();
            }));
            dropdownBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
