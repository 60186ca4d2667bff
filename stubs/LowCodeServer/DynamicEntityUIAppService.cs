// Stand-in server: IDynamicEntityUIAppService, deriving each entity's screens from its definition.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.LowCode.UI;

namespace LowCodeServer;

public class DynamicEntityUIAppService : IDynamicEntityUIAppService
{
    private readonly DynamicEntityStore _store;

    public DynamicEntityUIAppService(DynamicEntityStore store)
    {
        _store = store;
    }

    public Task<DynamicEntityUiDefinitionDto?> GetUiDefinitionAsync(string entityName)
    {
        var entity = _store.Definitions.Entities.FirstOrDefault(x => x.Name == entityName);
        return Task.FromResult(entity == null ? null : GetUiDefinition(entity));
    }

    public Task<List<DynamicEntityMenuItemDto>> GetMenuItemsAsync()
    {
        return Task.FromResult(_store.Definitions.Entities
            .Where(x => x.HasMenu)
            .Select(x => new DynamicEntityMenuItemDto { Name = x.Name, DisplayName = x.Title ?? x.Name, Icon = x.Icon })
            .ToList());
    }

    private DynamicEntityUiDefinitionDto GetUiDefinition(EntityDefinition entity)
    {
        return new DynamicEntityUiDefinitionDto
        {
            Name = entity.Name,
            Title = entity.Title ?? entity.Name,
            Filters = entity.Properties.Where(x => x.IsFilter).Select(ToField).ToList(),
            Columns = entity.Properties.Where(x => x.IsColumn).Select(x => new DynamicEntityUiColumnDefinition
            {
                Title = x.DisplayName ?? x.Name,
                PropertyName = x.Name,
                Type = x.Type,
                IsForeignKey = x.ForeignKey != null,
                EnumLocalizationName = x.EnumLocalizationName
            }).ToList(),
            CreationForm = new DynamicEntityUiFormDefinition { Fields = entity.Properties.Select(ToField).ToList() },
            EditForm = new DynamicEntityUiFormDefinition { Fields = entity.Properties.Select(ToField).ToList() },
            ViewForm = new DynamicEntityUiFormDefinition { Fields = entity.Properties.Select(ToField).ToList() },
            Childs = entity.Childs.Select(x => GetUiDefinition(_store.GetEntity(x))).ToList(),
            ForeignAccessActions = entity.ForeignAccessActions,
            Permissions = entity.Permissions
        };
    }

    /// <summary>
    /// A fresh copy each time, since the dialogs change the fields they are given (IsHidden).
    /// </summary>
    private static DynamicEntityUiFormPropertyDefinition ToField(PropertyDefinition property) =>
        JsonSerializer.Deserialize<DynamicEntityUiFormPropertyDefinition>(
            JsonSerializer.Serialize<DynamicEntityUiFormPropertyDefinition>(property, DynamicEntityStore.JsonOptions),
            DynamicEntityStore.JsonOptions)!;
}
