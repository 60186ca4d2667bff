/*
 * Checks whether a record carries an embedded related object next to a foreign key: for
 * "CustomerId" it looks up the key "Customer".
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Volo.Abp.LowCode.Blazor.Helpers;

public static class ForeignKeyDataHelper
{
    public static bool HasRelationData(IDictionary<string, object> source, string foreignKeyFieldName)
    {
        var lookupKey = foreignKeyFieldName.RemovePostFix("Id");

        if (!source.TryGetValue(lookupKey, out var value) || value == null)
            return false;

        return IsValidRelationData(value);
    }

    public static bool IsValidRelationData(object data)
    {
        // An empty dictionary fails, but any JSON object element passes, even one with no
        // properties.
        return data switch
        {
            IDictionary<string, object> dict => dict.Count > 0,
            JsonElement je => je.ValueKind == JsonValueKind.Object,
            _ => false
        };
    }
}
