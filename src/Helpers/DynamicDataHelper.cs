/*
 * Normalizes loosely typed entity data, either a string-keyed dictionary or a JSON object element,
 * into a flat dictionary, and names a fixed set of audit fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Volo.Abp.LowCode.Blazor.Helpers;

public static class DynamicDataHelper
{
    public static Dictionary<string, object> ConvertToDictionary(object data)
    {
        // Dictionary input is copied without its null entries; a JsonElement must be an object,
        // and anything else, including a JSON array, yields an empty dictionary.
        return data switch
        {
            IDictionary<string, object> dict => dict
                .Where(kv => kv.Value != null)
                .ToDictionary(k => k.Key, v => v.Value),

            JsonElement je when je.ValueKind == JsonValueKind.Object => je.EnumerateObject()
                .ToDictionary(p => p.Name, p => GetJsonValue(p.Value)),

            _ => new Dictionary<string, object>()
        };
    }

    public static object GetJsonValue(JsonElement e)
    {
        // Numbers become long when they fit and double otherwise, so 42 gives 42L and 4.5 gives
        // 4.5; objects and arrays fall through to their text form.
        return e.ValueKind switch
        {
            JsonValueKind.String => e.GetString() ?? "",
            JsonValueKind.Number => e.TryGetInt64(out long i) ? i : e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => e.ToString()
        };
    }

    public static bool IsAuditField(string name)
    {
        // Matching is exact and case-sensitive.
        return name switch
        {
            "Id" => true,
            "IsDeleted" => true,
            "TenantId" => true,
            "CreationTime" => true,
            "ConcurrencyStamp" => true,
            "CreatorId" => true,
            "DeleterId" => true,
            "DeletionTime" => true,
            "LastModificationTime" => true,
            "LastModifierId" => true,
            _ => false
        };
    }
}
