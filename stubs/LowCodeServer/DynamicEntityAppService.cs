// Stand-in server: IDynamicEntityAppService over the in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.LowCode;

namespace LowCodeServer;

public class DynamicEntityAppService : IDynamicEntityAppService
{
    private readonly DynamicEntityStore _store;

    public DynamicEntityAppService(DynamicEntityStore store)
    {
        _store = store;
    }

    public Task<DynamicEntityDto> GetAsync(string entityName, Guid id, ForeignAccessContextDto? foreignAccessContext = null) =>
        Task.FromResult(ToDto(entityName, _store.GetRecord(entityName, id)));

    public Task<PagedResultDto<DynamicEntityDto>> GetListAsync(string entityName, DynamicEntityListRequestDto input)
    {
        var (totalCount, items) = _store.GetList(entityName, input);
        return Task.FromResult(new PagedResultDto<DynamicEntityDto>(totalCount, items));
    }

    public Task<DynamicEntityDto> CreateAsync(string entityName, DynamicEntityCreateInput input) =>
        Task.FromResult(ToDto(entityName, _store.Create(entityName, input.Properties)));

    public Task<DynamicEntityDto> UpdateAsync(string entityName, DynamicEntityUpdateInput input) =>
        Task.FromResult(ToDto(entityName, _store.Update(entityName, input.EntityId, input.Properties)));

    public Task DeleteAsync(string entityName, Guid id, ForeignAccessContextDto? foreignAccessContext = null)
    {
        _store.Delete(entityName, id);
        return Task.CompletedTask;
    }

    public Task<List<NameValue>> GetForeignKeyLookupItemsAsync(
        string entityName,
        string propertyName,
        string? filter,
        int maxResultCount,
        ForeignAccessContextDto? foreignAccessContext = null)
    {
        var property = _store.GetEntity(entityName).Properties.FirstOrDefault(x => x.Name == propertyName)?.ForeignKey
                       ?? throw new ArgumentException($"{entityName}.{propertyName} is not a foreign key.");
        var target = _store.GetEntity(property.EntityName);
        var (_, records) = _store.GetList(target.Name, new DynamicEntityListRequestDto(), paged: false);
        return Task.FromResult(records
            .Select(x => new NameValue(x[target.DisplayProperty]?.ToString() ?? "", x["Id"]!.ToString()!))
            .Where(x => string.IsNullOrEmpty(filter) || x.Name.Contains(filter, StringComparison.OrdinalIgnoreCase))
            .Take(maxResultCount)
            .ToList());
    }

    public Task<DownloadTokenResultDto> GetDownloadTokenAsync(string entityName) =>
        Task.FromResult(new DownloadTokenResultDto { Token = _store.CreateDownloadToken(entityName) });

    private DynamicEntityDto ToDto(string entityName, Dictionary<string, object?> record) =>
        _store.ToDto(_store.GetEntity(entityName), record);
}
