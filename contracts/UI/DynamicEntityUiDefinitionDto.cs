/*
 * Describes one entity's screens: the list's filters and grid columns, the creation, edit and view
 * forms, child entity lists, actions reached from other entities' records, and what the user may
 * do. A form field carries its type, flags, optional foreign key target, enum values and
 * validation rules. Childs holds the same type, so a definition can be a tree of entity screens.
 */
using System.Collections.Generic;
using System.Linq;

namespace Volo.Abp.LowCode.UI;

public class DynamicEntityUiDefinitionDto
{
    public string Name { get; set; } = null!;

    public string? Title { get; set; }

    /// <summary>
    /// Filters reuse the form field type, so a filter has the same type, enum values and foreign
    /// key as a form field.
    /// </summary>
    public List<DynamicEntityUiFormPropertyDefinition> Filters { get; set; } = new();

    public List<DynamicEntityUiColumnDefinition> Columns { get; set; } = new();

    public DynamicEntityUiFormDefinition CreationForm { get; set; } = new();

    public DynamicEntityUiFormDefinition EditForm { get; set; } = new();

    public DynamicEntityUiFormDefinition ViewForm { get; set; } = new();

    /// <summary>
    /// Entities whose records belong to one record of this entity through their {ThisEntityName}Id key.
    /// </summary>
    public List<DynamicEntityUiDefinitionDto> Childs { get; set; } = new();

    public List<ForeignAccessActionDto> ForeignAccessActions { get; set; } = new();

    public DynamicEntityUiPermissionsDto Permissions { get; set; } = new();
}

public class DynamicEntityUiFormDefinition
{
    public List<DynamicEntityUiFormPropertyDefinition> Fields { get; set; } = new();
}

public class DynamicEntityUiFormPropertyDefinition
{
    public string Name { get; set; } = null!;

    public string? DisplayName { get; set; }

    /// <summary>
    /// A null type counts as String through GetOrDefault.
    /// </summary>
    public EntityPropertyType? Type { get; set; }

    public bool IsRequired { get; set; }

    public bool IsHidden { get; set; }

    public bool IsKey { get; set; }

    /// <summary>
    /// Stays null unless set, as do EnumValues and Validations.
    /// </summary>
    public ForeignKeyFormDefinition? ForeignKey { get; set; }

    public List<DynamicEntityUiEnumValueDto>? EnumValues { get; set; }

    /// <summary>
    /// With "Status", the value 1 is shown as the text of "Enum:Status.1".
    /// </summary>
    public string? EnumLocalizationName { get; set; }

    /// <summary>
    /// Fields with an order of 0 or more are shown first in quick looks and views, highest first.
    /// </summary>
    public int? QuickLookOrder { get; set; }

    public List<DynamicEntityUiValidationRuleDto>? Validations { get; set; }
}

public class ForeignKeyFormDefinition
{
    public string EntityName { get; set; } = null!;

    public string DisplayPropertyName { get; set; } = null!;
}

public class DynamicEntityUiEnumValueDto
{
    public string Name { get; set; } = null!;

    /// <summary>
    /// An int, like the 0 that GetDefaultValue gives a required Enum field.
    /// </summary>
    public int Value { get; set; }
}

/// <summary>
/// A validation rule by name (required, stringLength, range, ...) with its arguments.
/// </summary>
public class DynamicEntityUiValidationRuleDto
{
    public string Type { get; set; } = null!;

    public Dictionary<string, object>? Args { get; set; }

    public override string ToString()
    {
        // Type "range" with Args min=1 and max=5 gives "range(min=1, max=5)"; null Args gives
        // "range()".
        var args = Args == null ? "" : string.Join(", ", Args.Select(x => $"{x.Key}={x.Value}"));
        return $"{Type}({args})";
    }
}

public class DynamicEntityUiColumnDefinition
{
    public string Title { get; set; } = null!;

    public string PropertyName { get; set; } = null!;

    public EntityPropertyType? Type { get; set; }

    public bool IsForeignKey { get; set; }

    public string? EnumLocalizationName { get; set; }
}

public class ForeignAccessActionDto
{
    public string SourceEntityName { get; set; } = null!;

    public string SourcePropertyName { get; set; } = null!;

    public string Title { get; set; } = null!;

    /// <summary>
    /// Unset, this is Full, the enum's first member.
    /// </summary>
    public ForeignAccess Access { get; set; }
}

public class DynamicEntityUiPermissionsDto
{
    /// <summary>
    /// All three flags are false until set.
    /// </summary>
    public bool CanCreate { get; set; }

    public bool CanEdit { get; set; }

    public bool CanDelete { get; set; }
}
