/*
 * Maps a rule name and its loosely typed arguments onto a DataAnnotations attribute for a property
 * of a given type; every argument is read back through its invariant-culture text, so a boxed
 * number and the same number as a string give the same limit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Volo.Abp.LowCode.Validation;

public static class DynamicEntityValidationConfig
{
    /// <summary>
    /// The attribute for a rule name and its arguments, or null for a name it doesn't know. Arguments may be
    /// numbers, text or JSON values. A range compares values as the property's type.
    /// </summary>
    public static ValidationAttribute? CreateValidationAttributeByName(
        EntityPropertyType type,
        string name,
        Dictionary<string, object> args)
    {
        // A missing required argument, such as maximumLength for stringLength, throws
        // KeyNotFoundException; only minimumLength may be left out, and then it becomes 0.
        return name switch
        {
            "required" => new RequiredAttribute(),
            "stringLength" => new StringLengthAttribute(GetInt(args, "maximumLength"))
            {
                MinimumLength = args.ContainsKey("minimumLength") ? GetInt(args, "minimumLength") : 0
            },
            "minLength" => new MinLengthAttribute(GetInt(args, "length")),
            "maxLength" => new MaxLengthAttribute(GetInt(args, "length")),
            "range" => new RangeAttribute(GetRangeType(type), GetText(args, "minimum"), GetText(args, "maximum"))
            {
                ParseLimitsInInvariantCulture = true,
                ConvertValueInInvariantCulture = true
            },
            "regularExpression" => new RegularExpressionAttribute(GetText(args, "pattern")),
            "emailAddress" => new EmailAddressAttribute(),
            _ => null
        };
    }

    private static Type GetRangeType(EntityPropertyType type)
    {
        // Any other type, Enum included, compares as double; for example minimum "1" and maximum
        // "5" on an Enum accept 3 and reject 7.
        return type switch
        {
            EntityPropertyType.Integer => typeof(int),
            EntityPropertyType.Long => typeof(long),
            EntityPropertyType.Decimal or EntityPropertyType.Numeric => typeof(decimal),
            EntityPropertyType.DateTime => typeof(DateTime),
            _ => typeof(double)
        };
    }

    private static string GetText(Dictionary<string, object> args, string name) =>
        Convert.ToString(args[name], CultureInfo.InvariantCulture)!;

    /// <summary>
    /// A double 5 turns into "5" and parses, but 5.5 gives "5.5" and int.Parse throws
    /// FormatException.
    /// </summary>
    private static int GetInt(Dictionary<string, object> args, string name) =>
        int.Parse(GetText(args, name), CultureInfo.InvariantCulture);
}
