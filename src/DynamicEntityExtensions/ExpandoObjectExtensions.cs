/*
 * Turns dynamic entity DTOs, each enumerated as key/value pairs, into ExpandoObjects and reads
 * values back out of them: the Id as a Guid, any property as a requested type, and a foreign key
 * name derived from an entity name. All reads go through the expando's IDictionary view, so
 * property names are matched as stored keys.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Volo.Abp.LowCode;

namespace DynamicEntityExtensions;

internal static class ExpandoObjectExtensions
{
    internal static List<ExpandoObject> ToExpandoObjects(this IReadOnlyList<DynamicEntityDto> entities)
    {
        var result = new List<ExpandoObject>();

        foreach (var entity in entities)
        {
            var expando = new ExpandoObject();
            IDictionary<string, object> values = expando;

            foreach (var pair in entity)
            {
                // Null values are stored as empty strings, so every key stays present; a later
                // GetValue<T> for a non-string T then fails conversion and returns default.
                values[pair.Key] = pair.Value ?? "";
            }

            result.Add(expando);
        }

        return result;
    }

    internal static Guid GetEntityGuidId(this ExpandoObject entity)
    {
        IDictionary<string, object> values = entity;

        if (!values.ContainsKey("Id"))
        {
            throw new InvalidOperationException("Entity does not contain 'Id' property");
        }

        var idText = values["Id"]?.ToString();

        if (string.IsNullOrEmpty(idText) || !Guid.TryParse(idText, out var id))
        {
            throw new InvalidOperationException("Entity Id is not a valid Guid");
        }

        return id;
    }

    internal static T GetValue<T>(this ExpandoObject entity, string propertyName)
    {
        IDictionary<string, object> values = entity;

        if (!values.TryGetValue(propertyName, out var value))
        {
            return default;
        }

        if (value is T typedValue)
        {
            return typedValue;
        }

        try
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }
        catch
        {
            return default;
        }
    }

    internal static string GetForeignKeyName(string entityName)
    {
        if (string.IsNullOrWhiteSpace(entityName))
        {
            throw new ArgumentException("Entity name cannot be null or empty", nameof(entityName));
        }

        // Only the last dot-separated segment is kept, so "Sales.Customer" gives "CustomerId".
        return entityName.Split('.').Last() + "Id";
    }
}
