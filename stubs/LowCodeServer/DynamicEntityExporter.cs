// Stand-in server: the export endpoints that DynamicEntityExportDropdown sends the browser to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Primitives;
using MiniExcelLibs;
using Volo.Abp.LowCode;

namespace LowCodeServer;

public record ExportFile(byte[] Content, string ContentType, string FileName);

public class DynamicEntityExporter
{
    private readonly DynamicEntityStore _store;

    public DynamicEntityExporter(DynamicEntityStore store)
    {
        _store = store;
    }

    /// <summary>
    /// Runs the list query written in the export URL's query string, without paging, and answers it as a
    /// CSV or .xlsx file; null when the token is missing, unknown or expired.
    /// </summary>
    public ExportFile? Export(string entityName, IEnumerable<KeyValuePair<string, StringValues>> queryString, bool excel)
    {
        var query = queryString.ToDictionary(x => x.Key, x => x.Value.ToString(), StringComparer.OrdinalIgnoreCase);
        if (!_store.IsValidDownloadToken(query.GetValueOrDefault("token"), entityName))
        {
            return null;
        }

        var input = new DynamicEntityListRequestDto { SearchText = query.GetValueOrDefault("searchText") };
        for (var i = 0; query.TryGetValue($"filters[{i}].name", out var name); i++)
        {
            input.Filters.Add(new DynamicEntityListFilterDto { Name = name, Value = query.GetValueOrDefault($"filters[{i}].value") });
        }

        for (var i = 0; query.TryGetValue($"sortings[{i}].name", out var name); i++)
        {
            input.Sortings.Add(new DynamicEntityListSortingItemDto
            {
                Name = name,
                IsDescending = query.GetValueOrDefault($"sortings[{i}].isDescending") == "true"
            });
        }

        var names = _store.GetEntity(entityName).Properties.Select(x => x.Name).ToList();
        var rows = _store.GetList(entityName, input, paged: false).Items
            .Select(x => names.ToDictionary(name => name, name => (object?)Convert.ToString(x[name], CultureInfo.InvariantCulture)))
            .ToList();

        if (excel)
        {
            using var stream = new MemoryStream();
            stream.SaveAs(rows);
            return new ExportFile(stream.ToArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", entityName + ".xlsx");
        }

        var csv = new StringBuilder();
        foreach (var line in rows.Select(x => x.Values.ToList()).Prepend(names.Cast<object?>().ToList()))
        {
            csv.AppendLine(string.Join(",", line.Select(x => EscapeCsv(x?.ToString()))));
        }

        return new ExportFile(Encoding.UTF8.GetBytes(csv.ToString()), "text/csv", entityName + ".csv");
    }

    private static string EscapeCsv(string? value) =>
        value != null && value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0
            ? "\"" + value.Replace("\"", "\"\"") + "\""
            : value ?? "";
}

public static class LowCodeServerEndpointRouteBuilderExtensions
{
    public static IEndpointRouteBuilder MapLowCodeExportEndpoints(this IEndpointRouteBuilder endpoints)
    {
        endpoints.MapGet("api/low-code/entities/{entityName}/export-as-excel",
            (string entityName, HttpRequest request, DynamicEntityExporter exporter) => ToResult(exporter.Export(entityName, request.Query, true)));
        endpoints.MapGet("api/low-code/entities/{entityName}/export-as-csv",
            (string entityName, HttpRequest request, DynamicEntityExporter exporter) => ToResult(exporter.Export(entityName, request.Query, false)));
        return endpoints;
    }

    private static IResult ToResult(ExportFile? file) =>
        file == null
            ? Results.Text("The download token is missing, unknown or expired.", statusCode: StatusCodes.Status403Forbidden)
            : Results.File(file.Content, file.ContentType, file.FileName);
}
