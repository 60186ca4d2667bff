using LowCodeServer;
using Volo.Abp.Localization;
using Volo.Abp.LowCode.Blazor;
using Volo.Abp.Modularity;

namespace LowCode.Example;

/// <summary>
/// The host's module: the LowCode module, the server stand-in behind it, and the app's own texts.
/// </summary>
[DependsOn(typeof(AbpLowCodeBlazorModule), typeof(LowCodeServerModule))]
public class LowCodeExampleModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options =>
        {
            options.Resources
                .Add<ExampleResource>("en")
                .AddJson(typeof(ExampleResource).Assembly, "Example.en.json");
            options.DefaultResourceType = typeof(ExampleResource);
        });
    }
}

/// <summary>
/// The app's own texts, such as the names of the entities' enum values.
/// </summary>
public class ExampleResource
{
}
