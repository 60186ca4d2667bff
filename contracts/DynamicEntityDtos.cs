using System;
using System.Collections.Generic;

namespace Volo.Abp.LowCode;

/// <summary>
/// One record: property name to value, with Id, CreationTime and, for each foreign key XId, XId__Display and X.
/// </summary>
public class DynamicEntityDto : Dictionary<string, object?>
{
}

/// <summary>
/// Names the entity and property through which a list was opened from another entity's record.
/// </summary>
public class ForeignAccessContextDto
{
    public string SourceEntityName { get; set; } = null!;

    public string SourcePropertyName { get; set; } = null!;
}

public class DynamicEntityListRequestDto
{
    public int SkipCount { get; set; }

    public int MaxResultCount { get; set; }

    public List<DynamicEntityListSortingItemDto> Sortings { get; set; } = new();

    public List<DynamicEntityListFilterDto> Filters { get; set; } = new();

    public string? SearchText { get; set; }

    public ForeignAccessContextDto? ForeignAccessContext { get; set; }
}

/// <summary>
/// A property filter; a name ending in $Min or $Max is an inclusive bound.
/// </summary>
public class DynamicEntityListFilterDto
{
    public string Name { get; set; } = null!;

    public string? Value { get; set; }

    public DynamicEntityListFilterType FilterType { get; set; }
}

/// <summary>
/// How a filter compares; by default text contains the value and other types equal it.
/// </summary>
public enum DynamicEntityListFilterType
{
    Default
}

public class DynamicEntityListSortingItemDto
{
    public string Name { get; set; } = null!;

    public bool IsDescending { get; set; }
}

public class DynamicEntityCreateInput
{
    /// <summary>
    /// Property values as the form holds them, as text.
    /// </summary>
    public Dictionary<string, string?> Properties { get; set; } = new();

    public ForeignAccessContextDto? ForeignAccessContext { get; set; }
}

public class DynamicEntityUpdateInput : DynamicEntityCreateInput
{
    public Guid EntityId { get; set; }
}

public class DownloadTokenResultDto
{
    public string Token { get; set; } = null!;
}
