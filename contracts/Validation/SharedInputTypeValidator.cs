/*
 * Checks a form field's raw text against an entity property's type by trial-parsing it, mostly in
 * the invariant culture, and turns a failure into a localized message whose key is
 * "InvalidFormat:" plus the type name; only the injected localizer is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Microsoft.Extensions.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.LowCode.Localization;

namespace Volo.Abp.LowCode.Validation;

/// <summary>
/// Checks that a text fits a property's type; the server and the UI share these rules.
/// </summary>
public class SharedInputTypeValidator : ITransientDependency
{
    private readonly IStringLocalizer<LowCodeResource> _localizer;

    public SharedInputTypeValidator(IStringLocalizer<LowCodeResource> localizer)
    {
        _localizer = localizer;
    }

    /// <summary>
    /// Null when the text fits the type, else the message to show. Blank text fits a nullable property only.
    /// </summary>
    public string? ValidateInputFormat(
        string displayName,
        EntityPropertyType type,
        bool isNullable,
        List<NameValue<int>>? enumValues,
        string? value)
    {
        // Whitespace counts as blank, so "  " in a required Integer field gets the Required
        // message, not the Integer one.
        if (string.IsNullOrWhiteSpace(value))
        {
            return isNullable ? null : _localizer["InvalidFormat:Required", displayName].Value;
        }

        // Integer and Long reject "1.0" and "1,000", while Decimal's NumberStyles.Number accepts
        // "1,000.50"; an Enum number must be among enumValues when they are given, and String and
        // Text always fit.
        var fits = type switch
        {
            EntityPropertyType.Integer => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _),
            EntityPropertyType.Long => long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _),
            EntityPropertyType.Decimal or EntityPropertyType.Numeric =>
                decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out _),
            EntityPropertyType.DateTime => DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _),
            EntityPropertyType.Boolean => bool.TryParse(value, out _),
            EntityPropertyType.Guid => Guid.TryParse(value, out _),
            EntityPropertyType.Enum => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) &&
                                       (enumValues == null || enumValues.Any(x => x.Value == number)),
            EntityPropertyType.Json => IsJson(value),
            _ => true
        };

        if (fits)
        {
            return null;
        }

        // For Enum values 1 Active and 2 Closed this gives "1 (Active), 2 (Closed)"; with no
        // enumValues it is empty.
        var allowed = string.Join(", ", enumValues?.Select(x => $"{x.Value} ({x.Name})") ?? Enumerable.Empty<string>());
        return _localizer["InvalidFormat:" + type, displayName, allowed].Value;
    }

    private static bool IsJson(string value)
    {
        try
        {
            // Only JsonException means not JSON; the document is disposed at once because only
            // success matters.
            using var _ = JsonDocument.Parse(value);
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }
}
