/*
 * Registers LowCodeResource as a localization resource with English as its default culture, filled
 * from LowCode.en.json found through the resource's own assembly.
 */
using Volo.Abp.Localization;
using Volo.Abp.LowCode.Localization;
using Volo.Abp.Modularity;

namespace Volo.Abp.LowCode;

public class AbpLowCodeApplicationContractsModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options =>
        {
            options.Resources
                .Add<LowCodeResource>("en")
                .AddJson(typeof(LowCodeResource).Assembly, "LowCode.en.json");
        });
    }
}
