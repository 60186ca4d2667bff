using System.Collections.Generic;
using System.Threading.Tasks;

namespace Volo.Abp.LowCode.UI;

/// <summary>
/// Describes the entities' screens: forms, grid columns, filters, child lists, actions and menu entries.
/// </summary>
public interface IDynamicEntityUIAppService
{
    /// <summary>
    /// Null for an entity the server doesn't know.
    /// </summary>
    Task<DynamicEntityUiDefinitionDto?> GetUiDefinitionAsync(string entityName);

    Task<List<DynamicEntityMenuItemDto>> GetMenuItemsAsync();
}

public class DynamicEntityMenuItemDto
{
    public string Name { get; set; } = null!;

    public string DisplayName { get; set; } = null!;

    public string? Icon { get; set; }
}
