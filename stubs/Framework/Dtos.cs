// Stand-in for the framework's DTO base types under Volo.Abp.Application.Dtos.
using System.Collections.Generic;

namespace Volo.Abp.Application.Dtos;

public class PagedResultDto<T>
{
    public IReadOnlyList<T> Items { get; set; } = new List<T>();

    public long TotalCount { get; set; }

    public PagedResultDto()
    {
    }

    public PagedResultDto(long totalCount, IReadOnlyList<T> items)
    {
        TotalCount = totalCount;
        Items = items;
    }
}

/// <summary>
/// Unlike the framework's class, this stub has no MaxResultCount property.
/// </summary>
public class LimitedResultRequestDto
{
    public static int DefaultMaxResultCount { get; set; } = 10;
}
