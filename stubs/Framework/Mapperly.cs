// Stand-in for the framework's Mapperly object-mapping module; no code of the module maps objects, so it registers nothing.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Mapperly;

public class AbpMapperlyModule : AbpModule
{
}

public static class AbpMapperlyServiceCollectionExtensions
{
    public static IServiceCollection AddMapperlyObjectMapper<TContext>(this IServiceCollection services) => services;
}
