// Stand-in server: the shape of lowcode-entities.json, which describes each entity once.
using System.Collections.Generic;
using System.Text.Json;
using Volo.Abp.LowCode.UI;

namespace LowCodeServer;

public class LowCodeDefinitions
{
    public List<EntityDefinition> Entities { get; set; } = new();
}

public class EntityDefinition
{
    public string Name { get; set; } = null!;

    public string? Title { get; set; }

    /// <summary>
    /// The property that names a record in foreign-key cells and lookups.
    /// </summary>
    public string DisplayProperty { get; set; } = null!;

    public bool HasMenu { get; set; }

    public string? Icon { get; set; }

    public DynamicEntityUiPermissionsDto Permissions { get; set; } = new();

    public List<PropertyDefinition> Properties { get; set; } = new();

    /// <summary>
    /// Names of the entities whose records belong to one record of this one through a {Name}Id key.
    /// </summary>
    public List<string> Childs { get; set; } = new();

    public List<ForeignAccessActionDto> ForeignAccessActions { get; set; } = new();

    /// <summary>
    /// Initial records, property name to value.
    /// </summary>
    public List<Dictionary<string, JsonElement>> Records { get; set; } = new();
}

public class PropertyDefinition : DynamicEntityUiFormPropertyDefinition
{
    public bool IsColumn { get; set; }

    public bool IsFilter { get; set; }
}
