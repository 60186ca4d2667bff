namespace Volo.Abp.LowCode;

public enum EntityPropertyType
{
    String,
    Text,
    Integer,
    Long,
    Decimal,
    Numeric,
    DateTime,
    Boolean,
    Guid,
    Enum,
    Json
}

public static class EntityPropertyTypeExtensions
{
    /// <summary>
    /// A property with no type is a String.
    /// </summary>
    public static EntityPropertyType GetOrDefault(this EntityPropertyType? type) => type ?? EntityPropertyType.String;

    /// <summary>
    /// The value a required field starts with: 0 for the number types and Enum, false for Boolean, null for the rest.
    /// </summary>
    public static object? GetDefaultValue(this EntityPropertyType? type)
    {
        return type switch
        {
            EntityPropertyType.Integer or EntityPropertyType.Enum => 0,
            EntityPropertyType.Long => 0L,
            EntityPropertyType.Decimal or EntityPropertyType.Numeric => 0m,
            EntityPropertyType.Boolean => false,
            _ => null
        };
    }
}

/// <summary>
/// What a list opened from another entity's record may do.
/// </summary>
public enum ForeignAccess
{
    Full,
    ReadOnly
}
