// Stand-in for the server behind the module's app services: in memory, entities defined in lowcode-entities.json.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.LowCode;
using Volo.Abp.LowCode.UI;
using Volo.Abp.Modularity;

namespace LowCodeServer;

[DependsOn(typeof(AbpLowCodeApplicationContractsModule))]
public class LowCodeServerModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<DynamicEntityStore>();
        context.Services.AddTransient<IDynamicEntityAppService, DynamicEntityAppService>();
        context.Services.AddTransient<IDynamicEntityUIAppService, DynamicEntityUIAppService>();
        context.Services.AddTransient<DynamicEntityExporter>();
    }
}
