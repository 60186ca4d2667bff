// Stand-in server: the entity definitions and the records, in memory, with the list query the services share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Configuration;
using Volo.Abp;
using Volo.Abp.LowCode;

namespace LowCodeServer;

public class DynamicEntityStore
{
    public static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly Dictionary<string, List<Dictionary<string, object?>>> _records = new();
    private readonly Dictionary<string, (string EntityName, DateTime ExpiresAt)> _downloadTokens = new();

    public LowCodeDefinitions Definitions { get; }

    /// <summary>
    /// Reads the definitions file named by LowCodeServer:DefinitionsFile, else the shipped one.
    /// </summary>
    public DynamicEntityStore(IConfiguration configuration)
    {
        var path = configuration["LowCodeServer:DefinitionsFile"] ??
                   Path.Combine(AppContext.BaseDirectory, "lowcode-entities.json");
        Definitions = JsonSerializer.Deserialize<LowCodeDefinitions>(File.ReadAllText(path), JsonOptions)!;

        foreach (var entity in Definitions.Entities)
        {
            _records[entity.Name] = entity.Records.Select(seed =>
            {
                var record = NewRecord(seed.TryGetValue("Id", out var id) ? id.GetGuid() : Guid.NewGuid());
                SetValues(entity, record, seed.ToDictionary(x => x.Key, x => (string?)x.Value.ToString()));
                return record;
            }).ToList();
        }
    }

    public EntityDefinition GetEntity(string entityName) =>
        Definitions.Entities.FirstOrDefault(x => x.Name == entityName)
        ?? throw new ArgumentException($"There is no entity named '{entityName}'.");

    public Dictionary<string, object?> GetRecord(string entityName, Guid id)
    {
        lock (_records)
        {
            return _records[GetEntity(entityName).Name].FirstOrDefault(x => (Guid)x["Id"]! == id)
                   ?? throw new ArgumentException($"There is no {entityName} with the id {id}.");
        }
    }

    public Dictionary<string, object?> Create(string entityName, Dictionary<string, string?> values)
    {
        var entity = GetEntity(entityName);
        var record = NewRecord(Guid.NewGuid());
        SetValues(entity, record, values);
        lock (_records)
        {
            _records[entity.Name].Add(record);
        }

        return record;
    }

    public Dictionary<string, object?> Update(string entityName, Guid id, Dictionary<string, string?> values)
    {
        var record = GetRecord(entityName, id);
        var changed = new Dictionary<string, object?>(record);
        SetValues(GetEntity(entityName), changed, values);
        lock (_records)
        {
            foreach (var value in changed)
            {
                record[value.Key] = value.Value;
            }
        }

        return record;
    }

    public void Delete(string entityName, Guid id)
    {
        var record = GetRecord(entityName, id);
        lock (_records)
        {
            _records[entityName].Remove(record);
        }
    }

    /// <summary>
    /// A record as it is handed out: every defined property, Id, CreationTime, and for each foreign key XId the
    /// target's display value under XId__Display and the target's values under X.
    /// </summary>
    public DynamicEntityDto ToDto(EntityDefinition entity, Dictionary<string, object?> record)
    {
        var dto = new DynamicEntityDto();
        foreach (var value in record)
        {
            dto[value.Key] = value.Value;
        }

        foreach (var property in entity.Properties.Where(x => x.ForeignKey != null))
        {
            var targetEntity = GetEntity(property.ForeignKey!.EntityName);
            Dictionary<string, object?>? target;
            lock (_records)
            {
                target = _records[targetEntity.Name].FirstOrDefault(x => Equals(x["Id"], record[property.Name]));
            }

            dto[property.Name + "__Display"] = target?[targetEntity.DisplayProperty];
            dto[property.Name.RemovePostFix("Id")] = target == null ? null : new Dictionary<string, object?>(target);
        }

        return dto;
    }

    /// <summary>
    /// Filters ($Min/$Max names as inclusive bounds), search text over the text properties, then the sortings
    /// in order; the total is counted before SkipCount and MaxResultCount apply.
    /// </summary>
    public (long TotalCount, List<DynamicEntityDto> Items) GetList(
        string entityName,
        DynamicEntityListRequestDto input,
        bool paged = true)
    {
        var entity = GetEntity(entityName);
        List<Dictionary<string, object?>> records;
        lock (_records)
        {
            records = _records[entity.Name].ToList();
        }

        IEnumerable<DynamicEntityDto> query = records.Select(x => ToDto(entity, x)).ToList();
        foreach (var filter in input.Filters.Where(x => !string.IsNullOrEmpty(x.Value)))
        {
            var name = filter.Name.RemovePostFix("$Min", "$Max");
            var property = GetProperty(entity, name);
            var value = ConvertValue(property, filter.Value);
            query = filter.Name.EndsWith("$Min") ? query.Where(x => Compare(x[name], value) >= 0)
                : filter.Name.EndsWith("$Max") ? query.Where(x => Compare(x[name], value) <= 0)
                : IsText(property) ? query.Where(x => Contains(x[name], filter.Value!))
                : query.Where(x => Equals(x[name], value));
        }

        if (!string.IsNullOrWhiteSpace(input.SearchText))
        {
            var textProperties = entity.Properties.Where(IsText).Select(x => x.Name).ToList();
            query = query.Where(x => textProperties.Any(name => Contains(x[name], input.SearchText)));
        }

        IOrderedEnumerable<DynamicEntityDto>? ordered = null;
        foreach (var sorting in input.Sortings)
        {
            Func<DynamicEntityDto, object?> key = x => x.GetValueOrDefault(sorting.Name);
            var comparer = Comparer<object?>.Create(Compare);
            ordered = ordered == null
                ? sorting.IsDescending ? query.OrderByDescending(key, comparer) : query.OrderBy(key, comparer)
                : sorting.IsDescending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer);
        }

        var items = (ordered ?? query).ToList();
        return (items.Count, paged ? items.Skip(input.SkipCount).Take(input.MaxResultCount).ToList() : items);
    }

    public string CreateDownloadToken(string entityName)
    {
        var token = Guid.NewGuid().ToString("N");
        lock (_downloadTokens)
        {
            _downloadTokens[token] = (GetEntity(entityName).Name, DateTime.UtcNow.AddMinutes(5));
        }

        return token;
    }

    public bool IsValidDownloadToken(string? token, string entityName)
    {
        lock (_downloadTokens)
        {
            return token != null && _downloadTokens.TryGetValue(token, out var entry) &&
                   entry.EntityName == entityName && entry.ExpiresAt > DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Turns a text into the property's type; blank text is null. A text that doesn't convert fails with a
    /// message naming the property.
    /// </summary>
    public static object? ConvertValue(PropertyDefinition property, string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        var type = property.Type ?? (property.ForeignKey != null ? EntityPropertyType.Guid : EntityPropertyType.String);
        try
        {
            return type switch
            {
                EntityPropertyType.Integer or EntityPropertyType.Enum => int.Parse(text, CultureInfo.InvariantCulture),
                EntityPropertyType.Long => long.Parse(text, CultureInfo.InvariantCulture),
                EntityPropertyType.Decimal or EntityPropertyType.Numeric => decimal.Parse(text, CultureInfo.InvariantCulture),
                EntityPropertyType.DateTime => DateTime.Parse(text, CultureInfo.InvariantCulture),
                EntityPropertyType.Boolean => bool.Parse(text),
                EntityPropertyType.Guid => Guid.Parse(text),
                EntityPropertyType.Json => JsonDocument.Parse(text).RootElement.GetRawText(),
                _ => text
            };
        }
        catch (Exception ex) when (ex is FormatException or OverflowException or JsonException)
        {
            throw new ArgumentException($"The value '{text}' of {property.DisplayName ?? property.Name} is not a valid {type}.");
        }
    }

    private static Dictionary<string, object?> NewRecord(Guid id) =>
        new() { ["Id"] = id, ["CreationTime"] = DateTime.Now };

    private static void SetValues(EntityDefinition entity, Dictionary<string, object?> record, Dictionary<string, string?> values)
    {
        foreach (var property in entity.Properties)
        {
            if (values.TryGetValue(property.Name, out var text))
            {
                record[property.Name] = ConvertValue(property, text);
            }
            else
            {
                record.TryAdd(property.Name, null);
            }
        }
    }

    private static PropertyDefinition GetProperty(EntityDefinition entity, string name) =>
        entity.Properties.FirstOrDefault(x => x.Name == name)
        ?? throw new ArgumentException($"{entity.Name} has no property named '{name}'.");

    private static bool IsText(PropertyDefinition property) =>
        property.ForeignKey == null && property.Type is null or EntityPropertyType.String or EntityPropertyType.Text;

    private static bool Contains(object? value, string text) =>
        value is string s && s.Contains(text, StringComparison.OrdinalIgnoreCase);

    private static int Compare(object? x, object? y)
    {
        if (x == null || y == null)
        {
            return x == null ? (y == null ? 0 : -1) : 1;
        }

        return x is string a && y is string b
            ? string.Compare(a, b, StringComparison.OrdinalIgnoreCase)
            : Comparer<object>.Default.Compare(x, y);
    }
}
