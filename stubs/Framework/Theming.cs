// Stand-in for the framework's Blazor theming module: registers the services that the components inject.
using Localization.Resources.AbpUi;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.AspNetCore.Components.Messages;
using Volo.Abp.AspNetCore.Components.Notifications;
using Volo.Abp.AspNetCore.Components.Web;
using Volo.Abp.Json;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.UI.Navigation;

namespace Volo.Abp.AspNetCore.Components.Web.Theming;

public class AbpAspNetCoreComponentsWebThemingModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Scoped: one per user's circuit, so the host shows each user what was told to them.
        context.Services.AddScoped<UiNotificationService>();
        context.Services.AddScoped<IUiNotificationService>(sp => sp.GetRequiredService<UiNotificationService>());
        context.Services.AddScoped<UiMessageService>();
        context.Services.AddScoped<IUiMessageService>(sp => sp.GetRequiredService<UiMessageService>());
        context.Services.AddTransient<IMenuManager, MenuManager>();
        context.Services.AddTransient<IServerUrlProvider, ServerUrlProvider>();
        context.Services.AddTransient<IJsonSerializer, SystemTextJsonSerializer>();
        context.Services.AddTransient(typeof(AbpBlazorMessageLocalizerHelper<>));
        context.Services.AddTransient<IValidationMessageLocalizerAttributeFinder, ValidationMessageLocalizerAttributeFinder>();

        Configure<AbpLocalizationOptions>(options =>
        {
            // Only the English file is loaded, so every culture gets English texts; ABP reads each
            // culture's JSON for this resource from its virtual folder.
            options.Resources
                .Add<AbpUiResource>("en")
                .AddJson(typeof(AbpUiResource).Assembly, "AbpUi.en.json");
        });
    }
}
