using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;

namespace Volo.Abp.LowCode;

/// <summary>
/// Reads and writes the records of the entities that the server defines.
/// </summary>
public interface IDynamicEntityAppService
{
    Task<DynamicEntityDto> GetAsync(string entityName, Guid id, ForeignAccessContextDto? foreignAccessContext = null);

    Task<PagedResultDto<DynamicEntityDto>> GetListAsync(string entityName, DynamicEntityListRequestDto input);

    Task<DynamicEntityDto> CreateAsync(string entityName, DynamicEntityCreateInput input);

    Task<DynamicEntityDto> UpdateAsync(string entityName, DynamicEntityUpdateInput input);

    Task DeleteAsync(string entityName, Guid id, ForeignAccessContextDto? foreignAccessContext = null);

    /// <summary>
    /// The target records of a foreign key property whose display value contains the filter.
    /// </summary>
    Task<List<NameValue>> GetForeignKeyLookupItemsAsync(
        string entityName,
        string propertyName,
        string? filter,
        int maxResultCount,
        ForeignAccessContextDto? foreignAccessContext = null);

    /// <summary>
    /// A short-lived token for the export endpoints.
    /// </summary>
    Task<DownloadTokenResultDto> GetDownloadTokenAsync(string entityName);
}
