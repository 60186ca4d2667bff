/*
 * Decides which grid filters hold a value usable for the typed property they target, and turns the
 * survivors into name/value DTOs for the entity list request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Volo.Abp.LowCode.Blazor.LowCode;

namespace Volo.Abp.LowCode.Blazor.Helpers;

public static class DynamicFilterValidator
{
    /// <summary>
    /// Validates if a filter value is valid for serialization
    /// </summary>
    public static bool IsValidFilterValue(DynamicPageGridFilter filter)
    {
        // String only needs non-blank text; Boolean also rejects the null sentinel, Guid rejects
        // the empty Guid, and Enum must be integer text, matching the stringified values
        // DynamicPageManager puts in EnumValues; a type with no case here is invalid.
        return filter.Type switch
        {
            EntityPropertyType.String => !string.IsNullOrWhiteSpace(filter.Value),

            EntityPropertyType.Integer => TryParseInteger(filter.Value),
            EntityPropertyType.Long => TryParseLong(filter.Value),
            EntityPropertyType.Decimal => TryParseDecimal(filter.Value),
            EntityPropertyType.DateTime => TryParseDateTime(filter.Value),

            EntityPropertyType.Boolean => !string.IsNullOrWhiteSpace(filter.Value)
                && filter.Value != DynamicFilterConstants.NullValue
                && bool.TryParse(filter.Value, out _),

            EntityPropertyType.Guid => !string.IsNullOrWhiteSpace(filter.Value)
                && Guid.TryParse(filter.Value, out var guid)
                && guid != Guid.Empty,

            EntityPropertyType.Enum => !string.IsNullOrWhiteSpace(filter.Value)
                && TryParseInteger(filter.Value),

            _ => false
        };
    }

    /// <summary>
    /// These parses use the current culture and default number styles, and a null value simply
    /// fails.
    /// </summary>
    public static bool TryParseInteger(string value) => int.TryParse(value, out _);
    public static bool TryParseLong(string value) => long.TryParse(value, out _);

    public static bool TryParseDecimal(string value) => decimal.TryParse(value, out _);

    public static bool TryParseDateTime(string value) =>
        !string.IsNullOrWhiteSpace(value) && DateTime.TryParse(value, out _);

    /// <summary>
    /// Gets all valid filters from a list
    /// </summary>
    public static List<DynamicEntityListFilterDto> GetValidFilters(List<DynamicPageGridFilter> filters)
    {
        // Only Name and Value are carried over, so Min/Max suffixed names go out unchanged and the
        // filter type is not sent.
        return filters
            .Where(IsValidFilterValue)
            .Select(f => new DynamicEntityListFilterDto
            {
                Name = f.Name,
                Value = f.Value
            })
            .ToList();
    }
}
